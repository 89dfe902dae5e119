// Stand-in for the support library's Android.Support.V4.Content.ContextCompat: context helpers that work on every SDK.
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        /// <summary>The drawable of a resource id; an unknown id (0) throws as Android does.</summary>
        public static Drawable GetDrawable(Context context, int id) => Drawable.FromResource(context, id);
    }
}
