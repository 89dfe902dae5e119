/*
 * Edits one field of the user's web profile, chosen by App.EditServerData, and posts the new value
 * to the server. OnCreate reads that shared object for the title and current text, and the short
 * code TL switches the screen from a text box to a photo view loaded with Glide. For a photo,
 * SetPhoto starts the cropper, and OnActivityResult shows the cropped image and encodes it to
 * Base64 in the background for UpdateDataToServer to send. Web_UploadValuesCompleted reports the
 * result and writes accepted text back into App.EditServerData, so ServerMenus shows it next time.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Com.Bumptech.Glide.Signature;
using Com.Theartofdev.Edmodo.Cropper;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Smart_SMS.ServerData
{
    [Activity(Label = "Update Data", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class UpdateData : AppCompatActivity, View.IOnClickListener, IRequestListener
    {
        TextView WhatToUpdate;
        EditText UpdateText;
        Button OkToUpdate;
        IMenuItem ProgressMenuItem;
        InputMethodManager Input;
        LinearLayout ProfileImageView;
        FloatingActionButton AddPhoto;
        ProgressBar CircleProgressBar;
        ImageView ContactProfile;
        Android.Net.Uri ImageUri;
        /// <summary>
        /// Base64 text of the cropped image's PNG bytes, set by SetImg64 on a worker thread; it
        /// stays empty until a crop has been encoded.
        /// </summary>
        string Base64;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.UpdateDataContent);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Input = (InputMethodManager)GetSystemService(InputMethodService);
            // App.EditServerData must already be set, by ServerMenus, before this activity starts,
            // because every field here reads it.
            SupportActionBar.Title = App.EditServerData.Title;
            WhatToUpdate = FindViewById<TextView>(Resource.Id.WhatToUpdate);
            UpdateText = FindViewById<EditText>(Resource.Id.UpdateText);
            OkToUpdate = FindViewById<Button>(Resource.Id.OkToUpdate);
            ProfileImageView = FindViewById<LinearLayout>(Resource.Id.ProfilePhotoView);
            AddPhoto = FindViewById<FloatingActionButton>(Resource.Id.AddPhotos);
            CircleProgressBar = FindViewById<ProgressBar>(Resource.Id.progressBarCircleIn);
            ContactProfile = FindViewById<ImageView>(Resource.Id.ProfilePhoto);
            WhatToUpdate.Text = App.EditServerData.Title.ToUpper();
            UpdateText.Text = App.EditServerData.Text;
            OkToUpdate.SetOnClickListener(this);
            AddPhoto.SetOnClickListener(this);

            if (App.EditServerData.ShortCode == "TL")
            {
                UpdateText.Visibility = ViewStates.Gone;
                ProfileImageView.Visibility = ViewStates.Visible;
                CircleProgressBar.Visibility = ViewStates.Visible;

                RequestOptions Options = new RequestOptions();
                Options.FitCenter();
                Options.CircleCrop();
                // For TL, Text holds the current photo's file name under the server's image
                // folder. This activity is the Glide listener, so OnLoadFailed and OnResourceReady
                // hide the spinner shown above.
                Glide.With(this).Load("http://profiles.example/profile/insurance/" + App.EditServerData.Text)
                    .Listener(this).Apply(Options).Into(ContactProfile);
            }
            else
            {
                ProfileImageView.Visibility = ViewStates.Gone;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.YourProfileMenu, menu);

            // Kept so that upload progress can replace this item with a spinner; it is null until
            // the menu is created, hence the null-conditional calls.
            ProgressMenuItem = menu.FindItem(Resource.Id.preview);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
                Finish();
            else if (item.ItemId == Resource.Id.preview)
            {
                // Opens the user's public profile page in the system browser with the given
                // toolbar and control colours.
                Preview("http://www.profiles.example/profile/?id=" + App.EditServerData.UserId);
            }
            return base.OnOptionsItemSelected(item);
        }

        async void Preview(string ProfileUrl)
        {
            await Browser.OpenAsync(ProfileUrl, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80)
            });
        }

        /// <summary>
        /// White indeterminate spinner used as the preview item's action view while an upload runs.
        /// </summary>
        ProgressBar CreateProgress()
        {
            ProgressBar Progress = new ProgressBar(this)
            {
                IndeterminateTintList = ColorStateList.ValueOf(Android.Graphics.Color.ParseColor("#FFFFFF"))
            };

            return Progress;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.OkToUpdate:
                    Input.HideSoftInputFromWindow(WhatToUpdate.WindowToken, HideSoftInputFlags.None);
                    UpdateDataToServer();
                    break;
                case Resource.Id.AddPhotos:
                    SetPhoto();
                    break;
                default:
                    break;
            }
        }

        void UpdateDataToServer()
        {
            // Without internet access nothing is sent and no message is shown.
            if (App.IsInternet == NetworkAccess.Internet)
            {
                ProgressMenuItem?.SetActionView(CreateProgress());
                string Host = "";
                // Every request carries ServerId, and each short code adds its action name,
                // repeated in the query string, plus one value field; for example, SL posts
                // action=UpdateTagLine with Slogan set to the edited text.
                NameValueCollection Data = new NameValueCollection
                {
                    { "ServerId", App.EditServerData.UserId }
                };
                if (App.EditServerData.ShortCode == "SL")
                {
                    Host = "http://profiles.example/profile/blsms.php?action=UpdateTagLine";
                    Data.Add("action", "UpdateTagLine");
                    Data.Add("Slogan", UpdateText.Text);
                }
                else if (App.EditServerData.ShortCode == "TH")
                {
                    Host = "http://profiles.example/profile/blsms.php?action=UpdateTagHeading";
                    Data.Add("action", "UpdateTagHeading");
                    Data.Add("Heading", UpdateText.Text);
                }
                else if (App.EditServerData.ShortCode == "TSH")
                {
                    Host = "http://profiles.example/profile/blsms.php?action=UpdateTagSubHeading";
                    Data.Add("action", "UpdateTagSubHeading");
                    Data.Add("SubHeading", UpdateText.Text);
                }
                else if (App.EditServerData.ShortCode == "TL")
                {
                    // A TL save before any crop has been encoded only shows a toast.
                    if (!string.IsNullOrEmpty(Base64))
                    {
                        Host = "http://profiles.example/profile/blsms.php?action=UpdateTagPhoto";
                        Data.Add("action", "UpdateTagPhoto");
                        Data.Add("Photo", Base64);
                        CircleProgressBar.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        Toast.MakeText(this, "Please Select A New Image First.", ToastLength.Short).Show();
                        return;
                    }
                }

                using (WebClient Web = new WebClient())
                {
                    // UploadValuesAsync returns at once; the outcome arrives in
                    // Web_UploadValuesCompleted.
                    Web.UploadValuesCompleted += Web_UploadValuesCompleted;
                    Web.UploadValuesAsync(new Uri(Host), Data);
                }
            }
        }

        void Web_UploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                byte[] ResponseArray = e.Result;
                string ResponseText = Encoding.UTF8.GetString(ResponseArray, 0, ResponseArray.Length);
                // Only a body that is exactly Success, case-sensitive, counts as saved; anything
                // else gets the failure toast.
                if (ResponseText.Equals("Success"))
                {
                    // Copies the accepted text into the shared object, so reopening the same item
                    // from ServerMenus, which keeps an object whose short code matches, shows it.
                    // For TL the hidden text box still holds the original file name, so that same
                    // value is written back.
                    if (!string.IsNullOrEmpty(UpdateText.Text))
                        App.EditServerData.Text = UpdateText.Text;
                    Toast.MakeText(this, "Requested Data Has Been Updated.", ToastLength.Short).Show();
                    ProgressMenuItem?.SetActionView(null);
                }
                else
                {
                    Toast.MakeText(this, "Requested Data Has Been Failed To Update.", ToastLength.Short).Show();
                    ProgressMenuItem?.SetActionView(null);
                }
            }
            else
            {
                // A transport error clears the spinner without showing a toast.
                ProgressMenuItem?.SetActionView(null);
            }
            // Runs on every outcome and hides the photo spinner shown for TL uploads.
            CircleProgressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Reads the whole file and returns its Base64 text; a null or empty path gives an empty
        /// string.
        /// </summary>
        public string ImageAsBase64(string ImagePath)
        {
            if (string.IsNullOrEmpty(ImagePath))
                return "";

            byte[] ImageArray = File.ReadAllBytes(ImagePath);
            return Convert.ToBase64String(ImageArray);
        }

        public void SetPhoto()
        {
            // The cropper reports back through OnActivityResult with
            // CropImage.CropImageActivityRequestCode.
            CropImage.Builder()
                .SetGuidelines(CropImageView.Guidelines.On).Start(this);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == CropImage.CropImageActivityRequestCode)
            {
                var result = CropImage.GetActivityResult(data);
                // ImageUri is overwritten even when the crop was cancelled, in which case result
                // or its Uri may be null.
                ImageUri = result?.Uri;
                if (resultCode == Result.Ok)
                {
                    var bitmap = MediaStore.Images.Media.GetBitmap(ContentResolver, ImageUri);
                    RequestOptions Options = new RequestOptions();
                    Options.CircleCrop();
                    // Both caches are skipped so Glide loads the new crop from the URI rather than
                    // a cached earlier image. The signature from DateTime.Now.Millisecond, 0 to
                    // 999, also varies the cache key between loads.
                    Options.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    Options.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
                    Options.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));
                    Glide.With(this).Load(ImageUri).Apply(Options).Into(ContactProfile);
                    Base64EnCode(bitmap);
                }
            }
        }

        /// <summary>
        /// Returning false lets Glide continue its default handling of the target; both callbacks
        /// only hide the spinner.
        /// </summary>
        public bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3)
        {
            CircleProgressBar.Visibility = ViewStates.Gone;
            return false;
        }

        public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4)
        {
            CircleProgressBar.Visibility = ViewStates.Gone;
            return false;
        }

        public async void Base64EnCode(Bitmap Bmp)
        {
            // Compression and encoding run on a worker thread, so a quick save can still find
            // Base64 empty.
            await Task.Run(() => SetImg64(Bmp));
        }

        public void SetImg64(Bitmap Bmp)
        {
            MemoryStream ms = new MemoryStream();
            // PNG is lossless, so the quality value 90 has no effect; the bytes are then Base64
            // encoded.
            Bmp.Compress(Bitmap.CompressFormat.Png, 90, ms);
            byte[] byteImage = ms.ToArray();
            Base64 = Convert.ToBase64String(byteImage);
        }
    }
}
