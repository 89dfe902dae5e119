// Stand-in for the support library's Android.Support.V4.View.GravityCompat: the relative gravities (start, end).
namespace Android.Support.V4.View
{
    public sealed partial class GravityCompat : Java.Lang.Object
    {
        GravityCompat() { }

        public const int Start = 8388611;
        public const int End = 8388613;
    }
}
