// Stand-in for the support library's Android.Support.V4.Widget.ImageViewCompat: image view helpers for every SDK.
using Android.Content.Res;
using Android.Widget;

namespace Android.Support.V4.Widget
{
    public partial class ImageViewCompat : Java.Lang.Object
    {
        public static void SetImageTintList(ImageView view, ColorStateList tintList) => view.ImageTintList = tintList;
    }
}
