// Stand-in for the Edmodo cropper's Com.Theartofdev.Edmodo.Cropper.CropImage: builds the cropper's intent, starts it for
// a result and reads that result back.
using Android.App;
using Android.Content;
using Android.OS;

namespace Com.Theartofdev.Edmodo.Cropper
{
    public sealed partial class CropImage : Java.Lang.Object
    {
        CropImage() { }

        /// <summary>The request code the cropper's result comes back with.</summary>
        public const int CropImageActivityRequestCode = 203;

        /// <summary>The result code when the crop failed (the result's Error says why).</summary>
        public const int CropImageActivityResultErrorCode = 204;

        public const string CropImageExtraOptions = "CROP_IMAGE_EXTRA_OPTIONS";
        public const string CropImageExtraBundle = "CROP_IMAGE_EXTRA_BUNDLE";
        public const string CropImageExtraResult = "CROP_IMAGE_EXTRA_RESULT";

        /// <summary>A cropper that first lets the user pick a picture (camera or gallery).</summary>
        public static ActivityBuilder Builder() => new ActivityBuilder();

        /// <summary>The crop result in the data the cropper returned; null when there is none (the user backed out).</summary>
        public static ActivityResult GetActivityResult(Intent data) => data?.Extras?.GetValue(CropImageExtraResult) as ActivityResult;

        public sealed partial class ActivityBuilder : Java.Lang.Object
        {
            readonly CropImageOptions options = new CropImageOptions();

            internal ActivityBuilder() { }

            public ActivityBuilder SetGuidelines(CropImageView.Guidelines guidelines)
            {
                options.Guidelines = guidelines;
                return this;
            }

            public Intent GetIntent(Context context)
            {
                var bundle = new Bundle();
                bundle.PutValue(CropImageExtraOptions, options);
                var intent = new Intent(context, typeof(CropImageActivity));
                intent.PutExtra(CropImageExtraBundle, bundle);
                return intent;
            }

            public void Start(Activity activity)
            {
                Android.Device.MergeLibraryActivity(typeof(CropImageActivity));
                activity.StartActivityForResult(GetIntent(activity), CropImageActivityRequestCode);
            }
        }

        /// <summary>What the cropper returns: the cropped picture's file Uri, the picked picture, or the error.</summary>
        public partial class ActivityResult : CropImageView.CropResult, IParcelable
        {
            public ActivityResult(Android.Net.Uri originalUri, Android.Net.Uri uri, Java.Lang.Exception error, Android.Graphics.Rect cropRect, int rotation)
                : base(originalUri, uri, error, cropRect, rotation) { }
        }
    }

    /// <summary>The cropper's settings the builder collects.</summary>
    public partial class CropImageOptions : Java.Lang.Object, IParcelable
    {
        public CropImageView.Guidelines Guidelines = CropImageView.Guidelines.OnTouch;

        /// <summary>The cropped picture's format and quality (JPEG 90, as the library writes it by default).</summary>
        public Android.Graphics.Bitmap.CompressFormat OutputCompressFormat = Android.Graphics.Bitmap.CompressFormat.Jpeg;
        public int OutputCompressQuality = 90;
    }
}
