/*
 * Shows the image at App.ImageFeed.ImageUrl, lets the user choose and crop a replacement, previews
 * it, and posts it to the server as a Base64 PNG. The menu's capture item starts the crop
 * activity. OnActivityResult loads the result into the preview, sets the two flags and starts
 * Base64EnCode, which runs SetImg64 on a worker task stored in Base64Task. The okay item or button
 * calls PrepareToUpload, which waits for that task and posts the form; Web_UploadValuesCompleted
 * then restores the menu and reports the outcome. Both flags stay false until a result has been
 * handled.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Net;
using System.Collections.Specialized;
using Android.Support.V7.App;
using Com.Bumptech.Glide;
using Com.Theartofdev.Edmodo.Cropper;
using Java.Lang;
using Com.Bumptech.Glide.Request;
using Android.Graphics;
using Android.Provider;
using Android.Content;
using Android.Net;
using Android.Runtime;
using System;
using System.IO;
using Environment = Android.OS.Environment;
using AndroidPath = Android.Graphics.Path;
using File = Java.IO.File;
using Android.Database;
using ContentValues = Android.Content.ContentValues;
using Android.Views.InputMethods;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Edit Image")]
    public class EditImage : AppCompatActivity, View.IOnClickListener, IRequestListener
    {
        /// <summary>
        /// Both flags start false and become true together in OnActivityResult.
        /// IsAnyImageHasBeenSelected decides between uploading and closing, and
        /// IsImageIsInDesiredDimensions gates PrepareToUpload.
        /// </summary>
        private bool IsAnyImageHasBeenSelected = false, IsImageIsInDesiredDimensions = false;

        private ImageView ImageUploader;
        private Button ImageOkay;
        private ProgressBar ImageUploaderProgress;
        private IMenuItem ProgressItemEdit, ProgressItemOkay;
        /// <summary>
        /// Request code checked in OnActivityResult for a plain pick result; the crop library
        /// reports under its own CropImageActivityRequestCode.
        /// </summary>
        const int PickImageId = 1006;
        private Android.Net.Uri ImageUri;
        /// <summary>
        /// FileName is the file path read from the picked image's media row. Base64 is written on a
        /// worker thread by SetImg64 and read only after awaiting Base64Task.
        /// </summary>
        private string FileName, Base64;
        private System.Threading.Tasks.Task Base64Task;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.EditImage);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.close);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            ImageUploader = FindViewById<ImageView>(Resource.Id.ImageUploader);
            var ImageOption = new Com.Bumptech.Glide.Request.RequestOptions();
            ImageOption.FitCenter();
            // A missing ImageFeed gives a null model. This activity is the request listener, so
            // OnResourceReady hides the progress bar and OnLoadFailed shows a toast.
            Glide.With(this).Load(App.ImageFeed?.ImageUrl).Listener(this).Apply(ImageOption).Into(ImageUploader);
            ImageOkay = FindViewById<Button>(Resource.Id.ImageOkay);
            ImageOkay.Visibility = ViewStates.Gone;
            ImageUploaderProgress = FindViewById<ProgressBar>(Resource.Id.ImageUploaderProgress);
            ImageOkay.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.ImageOkay:
                    PrepareToUpload();
                    break;
                default:
                    break;
            }
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ImagePicker, menu);
            ProgressItemEdit = menu.FindItem(Resource.Id.CaptureImage);
            ProgressItemOkay = menu.FindItem(Resource.Id.OkayUpload);
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Builds a white indeterminate spinner that is placed in a menu item as its action view
        /// while work runs. SetActionView(null) restores the item's normal look.
        /// </summary>
        private ProgressBar CreateProgress()
        {
            ProgressBar progress = new ProgressBar(this);
            progress.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor("#FFFFFF"));
            return progress;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
            {
                Finish();
            }
            else if (item.ItemId == Resource.Id.OkayUpload)
            {
                // Without a chosen image, the okay item only closes the screen.
                if (IsAnyImageHasBeenSelected)
                {
                    PrepareToUpload();
                }
                else
                {
                    Finish();
                }
            }
            else if (item.ItemId == Resource.Id.CaptureImage)
            {
                SetPhoto();
            }
            return base.OnOptionsItemSelected(item);
        }
        private async void PrepareToUpload()
        {
            // The flag is set just before Base64EnCode is called, and Base64EnCode assigns
            // Base64Task before its first await. So the task awaited below is already assigned
            // whenever this branch runs.
            if (IsImageIsInDesiredDimensions)
            {
                ProgressItemOkay.SetActionView(CreateProgress());
                ImageUploaderProgress.Visibility = ViewStates.Visible;
                // Waits for SetImg64 to finish so that Base64 holds the encoded image; the UI
                // thread is not blocked meanwhile.
                await Base64Task;
                NameValueCollection postData = new NameValueCollection()
                    {
                        { "Action", "UpdateImage" },
                        { "ServerId",  App.GetSettings("ServerId")},
                        { "Photo", Base64 },
                        { "ImageId", App.ImageFeed.ImgId.ToString() },
                    };
                // UploadValuesAsync sends the collection as a form-encoded POST and returns at
                // once; the outcome arrives in Web_UploadValuesCompleted.
                WebClient Web = new WebClient();
                Web.UploadValuesCompleted += Web_UploadValuesCompleted;
                Web.UploadValuesAsync(new System.Uri("https://smsportal.example/profile/alrovel.php?action=UpdateImage"), postData);
            }
            else
            {
                Toast.MakeText(ApplicationContext, "Image Dimesnison Should Be 480x730.", ToastLength.Long).Show();
                ProgressItemOkay.SetActionView(null);
            }
        }
        private void Web_UploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e)
        {
            // Only a transport or HTTP error sets e.Error, and the reply body is not read. On
            // success, the feed entry is pointed at the local image URI.
            if (e.Error == null)
            {
                App.ImageFeed.ImageUrl = ImageUri.ToString();
                ProgressItemOkay.SetActionView(null);
                ImageUploaderProgress.Visibility = ViewStates.Gone;
                Toast.MakeText(this, "Image Has Been Uploaded To Server.", ToastLength.Short).Show();
            }
            else
            {
                ProgressItemOkay.SetActionView(null);
                ImageUploaderProgress.Visibility = ViewStates.Gone;
                Toast.MakeText(this, "Image Can Not Be Uploaded To Server.", ToastLength.Short).Show();
            }
        }

        public void SetPhoto()
        {
            // Starts the crop library's activity with guidelines shown. Its result comes back to
            // OnActivityResult under CropImageActivityRequestCode.
            CropImage.Builder()
                .SetGuidelines(CropImageView.Guidelines.On)
                .Start(this);
        }

        public bool OnLoadFailed(Com.Bumptech.Glide.Load.Engine.GlideException p0, Java.Lang.Object p1, Com.Bumptech.Glide.Request.Target.ITarget p2, bool p3)
        {
            Toast.MakeText(this, "Image Can Not Be Loaded. Check Internet Connection.", ToastLength.Short).Show();
            // Returning false lets Glide continue with its normal failure handling for the target.
            return false;
        }

        public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, Com.Bumptech.Glide.Request.Target.ITarget p2, Com.Bumptech.Glide.Load.DataSource p3, bool p4)
        {
            ImageUploaderProgress.Visibility = ViewStates.Gone;
            // Returning false lets Glide put the image into ImageUploader itself.
            return false;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == PickImageId && resultCode == Result.Ok)
            {
                if (data!=null)
                {
                    // Reads the file path from the media data column of the first row. The branch
                    // below needs a non-empty FileName, which may remain from an earlier result
                    // when data is null.
                    ImageUri = data.Data;
                    string[] filePath = { MediaStore.Files.FileColumns.Data };
                    var cursor = ContentResolver.Query(ImageUri, filePath, null, null, null);
                    int columnIndex = cursor.GetColumnIndexOrThrow(filePath[0]);
                    cursor.MoveToFirst();
                    FileName = cursor.GetString(columnIndex);
                }
                if (!string.IsNullOrEmpty(FileName))
                {
                    Bitmap bitmap = MediaStore.Images.Media.GetBitmap(this.ContentResolver, ImageUri);
                    var options = new Com.Bumptech.Glide.Request.RequestOptions();
                    options.FitCenter();
                    // With the memory and disk caches off and a signature taken from the current
                    // millisecond, Glide decodes the new file again instead of showing an image
                    // cached earlier for the same URI.
                    options.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    options.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
                    options.Apply(RequestOptions.SignatureOf(new Com.Bumptech.Glide.Signature.ObjectKey(System.DateTime.Now.Millisecond)));
                    Glide.With(this).Load(ImageUri).Apply(options).Into(ImageUploader);
                    IsImageIsInDesiredDimensions = true;
                    IsAnyImageHasBeenSelected = true;
                    Base64EnCode(bitmap);
                    ProgressItemEdit.SetActionView(null);
                }
            }
            else if (requestCode == CropImage.CropImageActivityRequestCode)
            {
                CropImage.ActivityResult result = CropImage.GetActivityResult(data);
                // A missing result leaves ImageUri null; it is used only when resultCode is Ok.
                ImageUri = result != null ? result.Uri : null;
                if (resultCode == Result.Ok)
                {
                    Bitmap bitmap = MediaStore.Images.Media.GetBitmap(this.ContentResolver, ImageUri);
                    var options = new Com.Bumptech.Glide.Request.RequestOptions();
                    options.FitCenter();
                    options.Apply(RequestOptions.SkipMemoryCacheOf(true));
                    options.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
                    options.Apply(RequestOptions.SignatureOf(new Com.Bumptech.Glide.Signature.ObjectKey(System.DateTime.Now.Millisecond)));
                    Glide.With(this).Load(ImageUri).Apply(options).Into(ImageUploader);
                    IsImageIsInDesiredDimensions = true;
                    IsAnyImageHasBeenSelected = true;
                    Base64EnCode(bitmap);
                    ProgressItemEdit.SetActionView(null);
                }
            }
            else
                ProgressItemEdit.SetActionView(null);
        }
        public async void Base64EnCode(Bitmap Bmp)
        {
            // Compressing and encoding happen off the UI thread. The method is async void, so
            // callers do not wait for it to finish; the upload waits for Base64Task.
            await (Base64Task = System.Threading.Tasks.Task.Run(() => SetImg64(Bmp)));
        }
        public void SetImg64(Bitmap Bmp)
        {
            MemoryStream Stream = new MemoryStream();
            // PNG is lossless, so the quality value 90 does not change the output. The compressed
            // bytes become one Base64 string with no line breaks.
            Bmp.Compress(Bitmap.CompressFormat.Png, 90, Stream);
            var ByteArray = Stream.ToArray();
            Base64 = System.Convert.ToBase64String(ByteArray);
        }
    }
}
