/*
 * Collects a problem description and up to three images and hands them to the com.whatsapp package
 * through a send intent. Tapping a card stores that slot's request code in PickImageId and opens
 * the gallery picker. OnActivityResult reads the same field to put the picked file path and a
 * preview into the matching slot. The send button requires text and checks that the package is
 * installed. It then attaches whichever image paths are set, using SEND for at most one image and
 * SEND_MULTIPLE for two or three.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using evroren.smartsms;
using Com.Bumptech.Glide;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Feedback")]
    public class AppFeedback : AppCompatActivity, View.IOnClickListener
    {
        private EditText AppProblemText;
        private Button SendFeedback;
        /// <summary>
        /// Serves as the picker request code and records which slot is being filled. A card tap
        /// writes 1001, 1002 or 1003 before each pick, and OnActivityResult compares against it
        /// when the result arrives. The starting value 1000 matches no slot.
        /// </summary>
        public int PickImageId = 1000;
        private CardView CardImageOne, CardImageTwo, CardImageThree;
        private ImageView ImageTwo, ImageThree, ImageOne;
        private Android.Net.Uri ImageUri;
        /// <summary>
        /// File paths of the picked images, one per slot. A null or empty path marks an empty slot,
        /// and the set of filled slots decides which attachment branch Send takes.
        /// </summary>
        public string ImgPathOne, ImgPathTwo, ImgPathThree;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.app_feedback);
            // StateHidden keeps the keyboard closed when the screen opens, even though focus is
            // requested on the text box below.
            Window.SetSoftInputMode(SoftInput.StateHidden);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SendFeedback = FindViewById<Button>(Resource.Id.send_feedback);
            AppProblemText = FindViewById<EditText>(Resource.Id.appproblemtext);

            CardImageOne = FindViewById<CardView>(Resource.Id.feed_cardimageone);
            CardImageTwo = FindViewById<CardView>(Resource.Id.feed_cardimagetwo);
            CardImageThree = FindViewById<CardView>(Resource.Id.feed_cardimagethree);
            ImageOne = FindViewById<ImageView>(Resource.Id.feed_imageone);
            ImageTwo = FindViewById<ImageView>(Resource.Id.feed_imagetwo);
            ImageThree = FindViewById<ImageView>(Resource.Id.feed_imagethree);

            AppProblemText.RequestFocus();

            SendFeedback.SetOnClickListener(this);
            CardImageOne.SetOnClickListener(this);
            CardImageTwo.SetOnClickListener(this);
            CardImageThree.SetOnClickListener(this);
        }

        public void SetPhoto()
        {
            Intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            Intent.SetType("image/*");
            StartActivityForResult(Intent.CreateChooser(Intent, "Select Picture"), PickImageId);
        }

        /// <summary>
        /// Runs after the picker closes. PickImageId already holds the slot's code, so comparing
        /// requestCode with it accepts the pick that was started last.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only Result.Ok is handled. A cancelled pick, or a result for another request
            // code, changes nothing.
            if (requestCode == PickImageId && resultCode == Result.Ok)
            {
                string imagePath = "";
                if (data != null)
                {
                    ImageUri = data.Data;
                    // The slot is filled only from a non-empty file path in the MediaStore data
                    // column. A null result intent or cursor, or no row, leaves the path empty,
                    // and the pick is then ignored.
                    string[] projection = { MediaStore.MediaColumns.Data };
                    ICursor cursor = ContentResolver.Query(ImageUri, projection, null, null, null);
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        // GetColumnIndexOrThrow throws if the returned cursor lacks the data
                        // column, so the path is read only when the provider exposes it.
                        var coloumnIndex = cursor.GetColumnIndexOrThrow(projection[0]);
                        imagePath = cursor.GetString(coloumnIndex);
                    }

                }
                if (!string.IsNullOrEmpty(imagePath))
                {
                    // The slot is chosen by the value that the card tap left in PickImageId. For
                    // example, tapping the second card sets 1002, so the path lands in ImgPathTwo
                    // and the preview in ImageTwo.
                    if (PickImageId == 1001)
                    {
                        Glide.With(this).Load(imagePath).Into(ImageOne);
                        ImgPathOne = imagePath;
                        // Match-parent width and wrap-content height, with FitXy and adjusted
                        // bounds, let the preview span the card width while its height follows the
                        // image. The other two slots repeat the same steps.
                        ImageOne.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                        ImageOne.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        ImageOne.SetScaleType(ImageView.ScaleType.FitXy);
                        ImageOne.SetAdjustViewBounds(true);
                    }
                    else if (PickImageId == 1002)
                    {
                        Glide.With(this).Load(imagePath).Into(ImageTwo);
                        ImgPathTwo = imagePath;
                        ImageTwo.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                        ImageTwo.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        ImageTwo.SetScaleType(ImageView.ScaleType.FitXy);
                        ImageTwo.SetAdjustViewBounds(true);
                    }
                    else if (PickImageId == 1003)
                    {
                        Glide.With(this).Load(imagePath).Into(ImageThree);
                        ImgPathThree = imagePath;
                        ImageThree.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                        ImageThree.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        ImageThree.SetScaleType(ImageView.ScaleType.FitXy);
                        ImageThree.SetAdjustViewBounds(true);
                    }
                }
            }
        }
        /// <summary>
        /// Asks the package manager for the package. The NameNotFoundException thrown for an absent
        /// package is caught and turned into false.
        /// </summary>
        bool IsAppInstalled(string PackagesName)
        {
            try
            {
                PackageManager.GetPackageInfo(PackagesName, PackageInfoFlags.Activities);
                return true;
            }
            catch (PackageManager.NameNotFoundException)
            {
            }
            return false;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.feed_cardimageone:
                    PickImageId = 1001;
                    SetPhoto();
                    break;
                case Resource.Id.feed_cardimagetwo:
                    PickImageId = 1002;
                    SetPhoto();
                    break;
                case Resource.Id.feed_cardimagethree:
                    PickImageId = 1003;
                    SetPhoto();
                    break;
                case Resource.Id.send_feedback:
                    // Text is required; images are optional.
                    if (AppProblemText.Text.Length > 0)
                    {
                        if (IsAppInstalled("com.whatsapp"))
                        {
                            // The intent starts as SEND, and the multi-image branches switch its
                            // action. The image/jpeg type is set in every case, including text
                            // only.
                            Intent sendIntent = new Intent(Intent.ActionSend);

                            sendIntent.SetType("image/jpeg");
                            // These branches cover each of the seven combinations of filled slots.
                            // With no image set, none of them matches and only the text is sent.
                            if (!string.IsNullOrEmpty(ImgPathOne) && !string.IsNullOrEmpty(ImgPathTwo) && !string.IsNullOrEmpty(ImgPathThree))
                            {
                                // With two or three images, the stored paths are parsed as URIs
                                // and sent as a list under ExtraStream, which SEND_MULTIPLE carries.
                                var UriOne = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathOne));
                                var UriTwo = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathTwo));
                                var UriThree = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathThree));
                                IList<IParcelable> parcelables = new List<IParcelable>();
                                parcelables.Add(UriOne);
                                parcelables.Add(UriTwo);
                                parcelables.Add(UriThree);

                                sendIntent.SetAction(Intent.ActionSendMultiple);
                                sendIntent.PutParcelableArrayListExtra(Intent.ExtraStream, parcelables);
                            }
                            else if (!string.IsNullOrEmpty(ImgPathOne) && !string.IsNullOrEmpty(ImgPathTwo) && string.IsNullOrEmpty(ImgPathThree))
                            {
                                var UriOne = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathOne));
                                var UriTwo = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathTwo));
                                IList<IParcelable> parcelables = new List<IParcelable>();
                                parcelables.Add(UriOne);
                                parcelables.Add(UriTwo);

                                sendIntent.SetAction(Intent.ActionSendMultiple);
                                sendIntent.PutParcelableArrayListExtra(Intent.ExtraStream, parcelables);
                            }
                            else if (!string.IsNullOrEmpty(ImgPathOne) && string.IsNullOrEmpty(ImgPathTwo) && !string.IsNullOrEmpty(ImgPathThree))
                            {

                                var UriOne = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathOne));
                                var UriThree = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathThree));
                                IList<IParcelable> parcelables = new List<IParcelable>();
                                parcelables.Add(UriOne);
                                parcelables.Add(UriThree);

                                sendIntent.SetAction(Intent.ActionSendMultiple);
                                sendIntent.PutParcelableArrayListExtra(Intent.ExtraStream, parcelables);
                            }
                            else if (string.IsNullOrEmpty(ImgPathOne) && !string.IsNullOrEmpty(ImgPathTwo) && !string.IsNullOrEmpty(ImgPathThree))
                            {

                                var UriTwo = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathTwo));
                                var UriThree = FilesProvider.GetPhotoUri(this, Android.Net.Uri.Parse(ImgPathThree));
                                IList<IParcelable> parcelables = new List<IParcelable>();

                                parcelables.Add(UriTwo);
                                parcelables.Add(UriThree);

                                sendIntent.SetAction(Intent.ActionSendMultiple);
                                sendIntent.PutParcelableArrayListExtra(Intent.ExtraStream, parcelables);
                            }
                            else  if (!string.IsNullOrEmpty(ImgPathOne) && string.IsNullOrEmpty(ImgPathTwo) && string.IsNullOrEmpty(ImgPathThree))
                            {

                                // The single-image branches wrap the path in a Java.IO.File and
                                // put one URI under ExtraStream, keeping the SEND action. The
                                // multi-image branches instead parse the path with Uri.Parse.
                                var FileOne = new Java.IO.File(ImgPathOne);
                                sendIntent.PutExtra(Intent.ExtraStream, FilesProvider.GetPhotoUri(this, FileOne));
                            }
                            else if (string.IsNullOrEmpty(ImgPathOne) && !string.IsNullOrEmpty(ImgPathTwo) && string.IsNullOrEmpty(ImgPathThree))
                            {

                                var FileTwo =  new Java.IO.File(ImgPathTwo);
                                sendIntent.PutExtra(Intent.ExtraStream,FilesProvider.GetPhotoUri(this, FileTwo));
                            }
                            else if (string.IsNullOrEmpty(ImgPathOne) && string.IsNullOrEmpty(ImgPathTwo) && !string.IsNullOrEmpty(ImgPathThree))
                            {

                                var FileThree = new Java.IO.File(ImgPathThree);
                                sendIntent.PutExtra(Intent.ExtraStream, FilesProvider.GetPhotoUri(this, FileThree));
                            }


                            // The problem text goes into ExtraText in every branch, after any
                            // attachments.
                            sendIntent.PutExtra(Intent.ExtraText, AppProblemText.Text);
                            sendIntent.PutExtra("jid", "910000000000@s.whatsapp.net"); //phone number without "+" prefix
                            // Limits resolution to that package, so no app chooser appears. The
                            // installed check above runs first, so a missing package gets a toast
                            // instead of a launch attempt.
                            sendIntent.SetPackage("com.whatsapp");
                            // The grant flags let the receiving app read the attached content
                            // URIs. When the activity starts, the platform copies ExtraStream of
                            // SEND and SEND_MULTIPLE into clip data, so the grants reach those
                            // URIs.
                            sendIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                            StartActivity(sendIntent);
                        }
                        else
                        {
                            Toast.MakeText(this, "WhatsApp Is Not Installed.", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, "Say Something! Please.", ToastLength.Short).Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// Home closes this screen, and the base handler still runs afterwards.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
