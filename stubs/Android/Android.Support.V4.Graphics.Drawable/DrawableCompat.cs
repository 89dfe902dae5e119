// Stand-in for the support library's Android.Support.V4.Graphics.Drawable namespace (DrawableCompat); the app imports it and calls nothing in it.
namespace Android.Support.V4.Graphics.Drawable
{
    public sealed partial class DrawableCompat : Java.Lang.Object
    {
        DrawableCompat() { }
    }
}
