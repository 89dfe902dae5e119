// Stand-in for the support library's Android.Support.Design.Widget.CoordinatorLayout: a frame whose children may carry a
// Behavior reacting to layout and nested scrolls (the defaults below are Android's: no dependency, no reaction).
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.Design.Widget
{
    public partial class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public partial class Behavior : Java.Lang.Object
        {
            public Behavior() { }

            public Behavior(Context context, IAttributeSet attrs) { }

            /// <summary>False: the CoordinatorLayout lays the child out itself.</summary>
            public virtual bool OnLayoutChild(CoordinatorLayout parent, Java.Lang.Object child, int layoutDirection) => false;

            public virtual bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency) => false;

            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes, int type) => false;

            public virtual void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int type) { }
        }
    }
}
