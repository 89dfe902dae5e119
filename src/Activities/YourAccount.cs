using System;
using System.Threading.Tasks;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Graphics;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using Com.Theartofdev.Edmodo.Cropper;
using Java.Net;
using Xamarin.Essentials;
using static Android.Widget.LinearLayout;
using Android.Database;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Your Account")]
    public class YourAccount : AppCompatActivity, View.IOnClickListener
    {
        private ImageView ContactProfile;
        private FloatingActionButton AddPhoto, DeletePhoto;
        private EditText MobileNumber, FullName, EmailId, Post, DeviceId, ExpireId, SmsCredit;
        public InputMethodManager Input;
        public Button RenewNow, ViewProfile;
        private Android.Net.Uri ImageUri;
        private string FileImagePath;
        private IMenuItem ProgressMenuItem;
        public static readonly int PickImageId = 1000;

        public BLISSAndroid.BlissRegistrationMobile Bliss = App.Bliss;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.YourAccount);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            ContactProfile = FindViewById<ImageView>(Resource.Id.ContactProfile);

            AddPhoto = FindViewById<FloatingActionButton>(Resource.Id.AddPhoto);
            DeletePhoto = FindViewById<FloatingActionButton>(Resource.Id.DeletePhoto);

            FullName = FindViewById<EditText>(Resource.Id.FullName);
            EmailId = FindViewById<EditText>(Resource.Id.EmailId);
            MobileNumber = FindViewById<EditText>(Resource.Id.MobileNumber);
            Post = FindViewById<EditText>(Resource.Id.Post);
            ExpireId = FindViewById<EditText>(Resource.Id.ExpireId);
            SmsCredit = FindViewById<EditText>(Resource.Id.SmsCredit);

            DeviceId = FindViewById<EditText>(Resource.Id.DeviceId);

            Input = (InputMethodManager)GetSystemService(Activity.InputMethodService);

            RenewNow = FindViewById<Button>(Resource.Id.RenewNow);
            ViewProfile = FindViewById<Button>(Resource.Id.ViewProfile);

            AddPhoto.SetOnClickListener(this);
            DeletePhoto.SetOnClickListener(this);
            RenewNow.SetOnClickListener(this);

            DisplayData();
        }

        private async void DisplayData()
        {
            await Task.Run(go);
            String DataDetails = Bliss.getDetails();
            if (!String.IsNullOrEmpty(DataDetails))
            {
                String[] ExtractDetails = DataDetails.Split('|');
                String[] KeyInformation = ExtractDetails[0].Split('~');
                String[] UserInformation = ExtractDetails[1].Split('~');

                String SubscriberName = UserInformation[0];
                String SubscriberEmail = UserInformation[1];
                String SubscriberMobile = UserInformation[2];
                String LicenseKey = "";
                String WillExpire = "";
                if (KeyInformation.Length > 3)
                {
                    LicenseKey = KeyInformation[3];
                }

                if (KeyInformation[1] != "0000-00-00")
                {
                    DateTime DateTime = DateTime.ParseExact(KeyInformation[1], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    WillExpire = String.Format("{0:D}", DateTime.ToString("MMMM dd, yyyy"));
                }
                else
                {
                    WillExpire = "Lifetime!";
                }
                FullName.Text = SubscriberName;
                EmailId.Text = SubscriberEmail;
                MobileNumber.Text = SubscriberMobile;
                Post.Text = !string.IsNullOrEmpty(LicenseKey) ? LicenseKey : "BLSMS-TRIA-L000-0000-0000";
                ExpireId.Text = WillExpire;
                DeviceId.Text = KeyInformation[0];
            }
            try
            {
                string RegistrationKey = Bliss.getIDRaw();
                string EncodedPart = URLEncoder.Encode("MARG RT.SmsCredits,UserCode=" + RegistrationKey, "UTF-8");
                string SmsBalanceUrl = "http://credits.example/index.php?route=sms/sms&message=" + EncodedPart;
                using (WebClient IWeb = new WebClient())
                {
                    string ServerResponse = await IWeb.DownloadStringTaskAsync(SmsBalanceUrl);
                    if (!string.IsNullOrEmpty(ServerResponse))
                    {
                        SmsCredit.Text = ServerResponse;
                    }
                    else
                    {
                        SmsCredit.Text = "0";
                    }
                }
            }
            catch (Exception Ex)
            {
                App.LogError(Ex);
            }
        }

        private String go()
        {
            return Bliss.refreshDetails();
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_myprofile, menu);
            ProgressMenuItem = menu.FindItem(Resource.Id.miActionProgress);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            else if (item.ItemId == Resource.Id.miActionProgress)
            {
                StartActivity(typeof(Profile));
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnResume()
        {
            base.OnResume();
            new LoadProfileView(this, ContactProfile).Execute();
            FileImagePath = App.RightPicturePath;
        }

        public class LoadProfileView : AsyncTask
        {
            private ImageView Image;
            private Activity CurrentContext;
            public LoadProfileView(Activity CurrentContext, ImageView Image)
            {
                this.CurrentContext = CurrentContext;
                this.Image = Image;
            }
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                if (System.IO.File.Exists(App.RightPicturePath))
                {
                    RequestOptions Req = new RequestOptions();
                    Req.CircleCrop();
                    Req.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    Req.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
                    Req.Apply(RequestOptions.SignatureOf(new ObjectKey(System.DateTime.Now.Millisecond)));
                    CurrentContext.RunOnUiThread(() => { Glide.With(CurrentContext).Load(App.RightPicturePath).Apply(Req).Into(Image); });
                }
                return null;
            }
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.AddPhoto:
                    SetPhoto();
                    break;
                case Resource.Id.DeletePhoto:
                    DeletePhotos();
                    break;
                case Resource.Id.RenewNow:
                    Intent IRenewalDue = new Intent(this, typeof(RegisterApplication));
                    IRenewalDue.PutExtra(NoStringsAttach.AppMode, "RenewalDue");
                    StartActivity(IRenewalDue);
                    break;
                default:
                    break;
            }
        }

        public void DeletePhotos()
        {
            System.IO.File.Delete(FileImagePath);
            ContactProfile.SetImageBitmap(BitmapFactory.DecodeResource(Resources, Resource.Drawable.placeholderimg));
        }

        public void _SetPhoto()
        {
            Intent = new Intent(Intent.ActionPick, Android.Provider.MediaStore.Images.Media.ExternalContentUri);
            Intent.SetType("image/*");
            StartActivityForResult(Intent.CreateChooser(Intent, "Select Picture"), PickImageId);
        }

        public void SetPhoto()
        {
            CropImage.Builder()
            .SetGuidelines(CropImageView.Guidelines.On)
            .Start(this);
        }

        protected override void OnActivityResult(Int32 requestCode, Android.App.Result resultCode, Intent data)
        {
            if (requestCode == PickImageId && resultCode == Android.App.Result.Ok)
            {
                String PhotoPath = "";
                if (data != null)
                {
                    ImageUri = data.Data;
                    String[] projection = { Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data };
                    ICursor cursor = this.ContentResolver.Query(ImageUri, projection, null, null,
                    null);
                    int columnIndex = cursor.GetColumnIndexOrThrow(Android.Provider.MediaStore
                          .Images.Media.InterfaceConsts.Data);
                    cursor.MoveToFirst();
                    PhotoPath = cursor.GetString(columnIndex);
                }

                if (!String.IsNullOrEmpty(PhotoPath))
                    StartProfiling(PhotoPath);
            }
            else if (requestCode == CropImage.CropImageActivityRequestCode)
            {
                CropImage.ActivityResult result = CropImage.GetActivityResult(data);
                if (resultCode == Android.App.Result.Ok)
                {
                    Android.Net.Uri resultUri = result.Uri;
                    Bitmap OriginalBitmap = Android.Provider.MediaStore.Images.Media.GetBitmap(this.ContentResolver, resultUri);
                    if (System.IO.File.Exists(App.RightPicturePath))
                        System.IO.File.Delete(App.RightPicturePath);
                    FileImagePath = App.RightPicturePath;

                    if (!System.IO.Directory.Exists(App.AppProfileDirectory))
                        System.IO.Directory.CreateDirectory(App.AppProfileDirectory);

                    using (System.IO.FileStream FS = new System.IO.FileStream(App.RightPicturePath, System.IO.FileMode.Create))
                    {
                        OriginalBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 95, FS);
                    }


                    RequestOptions ReqNew = new RequestOptions();
                    ReqNew.CircleCrop();
                    ReqNew.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    ReqNew.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
                    ReqNew.Apply(RequestOptions.SignatureOf(new ObjectKey(System.DateTime.Now.Millisecond)));

                    Glide.With(this).Load(resultUri).Apply(ReqNew).Into(ContactProfile);
                    FileImagePath = App.RightPicturePath;
                }
            }
        }

        private async void StartProfiling(String FileName)
        {
            ProgressMenuItem?.SetActionView(CreateProgress());
            await Task.Run(() => SetProfileAndSave(FileName));
            ProgressMenuItem?.SetActionView(null);
        }

        private void SetProfileAndSave(String FileName)
        {
            RunOnUiThread(() =>
            {
                Bitmap ImageToResize = BitmapFactory.DecodeFile(FileName);
                Bitmap OriginalBitmap = App.LoadAndResizeBitmap(FileName, ImageToResize.Width, ImageToResize.Height);
                if (System.IO.File.Exists(App.RightPicturePath))
                    System.IO.File.Delete(App.RightPicturePath);
                FileImagePath = App.RightPicturePath;

                if (!System.IO.Directory.Exists(App.AppProfileDirectory))
                    System.IO.Directory.CreateDirectory(App.AppProfileDirectory);

                using (System.IO.FileStream FS = new System.IO.FileStream(App.RightPicturePath, System.IO.FileMode.Create))
                {
                    OriginalBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 95, FS);
                }


                RequestOptions Req = new RequestOptions();
                Req.CircleCrop();

                Glide.With(this).Load(FileName).Apply(Req).Into(ContactProfile);


                FileImagePath = App.RightPicturePath;


                Toast.MakeText(this, "Image Orientation : " + App.ImageOrientation, ToastLength.Long).Show();
            });
        }

        private ProgressBar CreateProgress()
        {
            ProgressBar Progress = new ProgressBar(this) { IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor("#FFFFFF")) };
            LayoutParams Params = new LayoutParams(80, 80);
            Params.SetMargins(0, 0, 10, 0);
            Progress.LayoutParameters = Params;
            return Progress;
        }
    }
}
