// Stand-in for the support library's Android.Support.Design.Widget.AppBarLayout: the vertical bar holding a Toolbar.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public partial class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
