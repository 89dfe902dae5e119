// Stand-in for the support library's Android.Support.V7.Widget.Toolbar: the bar at the top of a screen with a title and
// a navigation button (up arrow or drawer toggle); made the activity's action bar by SetSupportActionBar.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public partial class Toolbar : ViewGroup
    {
        static Toolbar()
        {
            Device.DescribeAs<Toolbar>(t => "\"" + t.Title + "\"");
        }

        public Toolbar(Context context) : base(context) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }

        /// <summary>The drawable resource of the navigation button; 0 when it shows none.</summary>
        public int NavigationIcon { get; private set; }

        /// <summary>What pressing the navigation button does (set by the action bar or a drawer toggle).</summary>
        internal Action NavigationPressed;

        public void SetNavigationIcon(int resId) => NavigationIcon = resId;

        /// <summary>The user presses the navigation button.</summary>
        public void PressNavigation() => Device.Run(() => NavigationPressed?.Invoke());
    }
}
