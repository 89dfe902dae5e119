// Stand-in for the support library's Android.Support.V4.Graphics namespace (ColorUtils); the app imports it and calls nothing in it.
namespace Android.Support.V4.Graphics
{
    public sealed partial class ColorUtils : Java.Lang.Object
    {
        ColorUtils() { }
    }
}
