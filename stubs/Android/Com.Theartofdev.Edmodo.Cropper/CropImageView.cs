// Stand-in for the Edmodo cropper's Com.Theartofdev.Edmodo.Cropper.CropImageView: the crop view's guideline setting and
// the crop result it gives.
using Android.Content;

namespace Com.Theartofdev.Edmodo.Cropper
{
    public partial class CropImageView : Android.Views.View
    {
        public CropImageView(Context context) : base(context) { }

        /// <summary>When the crop window shows its guidelines.</summary>
        public sealed partial class Guidelines : Java.Lang.Object
        {
            Guidelines(string name) { this.name = name; }

            readonly string name;

            public static Guidelines Off { get; } = new Guidelines("OFF");
            public static Guidelines OnTouch { get; } = new Guidelines("ON_TOUCH");
            public static Guidelines On { get; } = new Guidelines("ON");

            public override string ToString() => name;
        }

        /// <summary>The outcome of a crop.</summary>
        public partial class CropResult : Java.Lang.Object
        {
            public CropResult(Android.Net.Uri originalUri, Android.Net.Uri uri, Java.Lang.Exception error, Android.Graphics.Rect cropRect, int rotation)
            {
                OriginalUri = originalUri;
                Uri = uri;
                Error = error;
                CropRect = cropRect;
                Rotation = rotation;
            }

            /// <summary>The picture that was cropped.</summary>
            public Android.Net.Uri OriginalUri { get; }

            /// <summary>The file the cropped picture was written to.</summary>
            public Android.Net.Uri Uri { get; }

            public Java.Lang.Exception Error { get; }

            public bool IsSuccessful => Error == null;

            public Android.Graphics.Rect CropRect { get; }

            public int Rotation { get; }
        }
    }
}
