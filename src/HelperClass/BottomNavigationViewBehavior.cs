/*
 * Hides and shows a CurvedBottomNavigationView as content inside a CoordinatorLayout scrolls
 * vertically. OnLayoutChild records the bar's height on each layout, and SlideOut uses it as the
 * distance to slide the bar down. Only vertical nested scrolls are accepted, and each scroll step
 * starts a 200 ms translation animation.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using System;
using Java.Lang;
using evroren.smartsms;
using Object = Java.Lang.Object;

namespace Smart_SMS.HelperClass
{
    public class BottomNavigationViewBehavior : CoordinatorLayout.Behavior
    {

        /// <summary>
        /// Height of the bar at its last layout; it is 0 until the first layout pass.
        /// </summary>
        private int Height;
        public override bool OnLayoutChild(CoordinatorLayout parent, Object child, int layoutDirection)
        {
            var childview = child.JavaCast<CurvedBottomNavigationView>();

            Height = childview.Height;
            return base.OnLayoutChild(parent, child, layoutDirection);
        }

        public override bool LayoutDependsOn(CoordinatorLayout parent, Object child, Android.Views.View dependency)
        {
            return dependency is AppBarLayout;
        }

		public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Object child, Android.Views.View directTargetChild, Android.Views.View target, int axes, int type)
		{
			// Accepts a nested scroll only when the axes value is exactly vertical.
			return axes == ViewCompat.ScrollAxisVertical;
		}

		public override void OnNestedScroll(CoordinatorLayout coordinatorLayout, Object child, Android.Views.View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int type)
		{
            // A positive dyConsumed runs SlideIn, which brings the bar back into view; any other
            // value, including 0, runs SlideOut.
            if (dyConsumed > 0) SlideIn(child);
            else SlideOut(child);
        }

        private void SlideIn(Object child)
        {
            var navigationView = child.JavaCast<CurvedBottomNavigationView>();

            // Clears any running view animation, then animates TranslationY back to 0, the bar's
            // laid-out position.
            navigationView.ClearAnimation();
            navigationView.Animate().TranslationY(0).SetDuration(200);
        }

        private void SlideOut(Object child)
        {
            var navigationView = child.JavaCast<CurvedBottomNavigationView>();

            navigationView.ClearAnimation();
            // Shifts the bar down by its full height, moving it past the bottom edge.
            navigationView.Animate().TranslationY(Height).SetDuration(200);
        }

    }
}
