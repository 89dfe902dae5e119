// Stand-in for the support library's Android.Support.V4.View.ViewCompat: view helpers that work on every SDK.
namespace Android.Support.V4.View
{
    public partial class ViewCompat : Java.Lang.Object
    {
        public const int ScrollAxisVertical = 2;

        public static ViewPropertyAnimatorCompat Animate(Android.Views.View view) => new ViewPropertyAnimatorCompat(view);
    }
}
