// Stand-in for the support library's Android.Support.V4.Widget.DrawerLayout: the screen's content (first child) with a
// drawer (the next child, e.g. a NavigationView) that opens and closes from the start edge.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public partial class DrawerLayout : ViewGroup
    {
        public const int StateIdle = 0;

        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        bool open;

        static DrawerLayout()
        {
            Device.DescribeAs<DrawerLayout>(d => d.open ? "drawer open" : "drawer closed");
        }

        public DrawerLayout(Context context) : base(context) { }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A closed drawer lies off the screen, invisible, as Android sets it when laying out.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (ChildCount >= 2)
                ShowDrawer(GetChildAt(ChildCount - 1));
        }

        void ShowDrawer(View drawer)
        {
            var wanted = open ? ViewStates.Visible : ViewStates.Invisible;
            if (drawer.Visibility != wanted)
                drawer.Visibility = wanted;
        }

        public void AddDrawerListener(IDrawerListener listener)
        {
            if (listener != null && !listeners.Contains(listener))
                listeners.Add(listener);
        }

        /// <summary>The drawer: the child after the content.</summary>
        View DrawerView(int gravity)
        {
            if (ChildCount < 2)
                throw new Java.Lang.IllegalArgumentException("No drawer view found with gravity " + (gravity == Android.Support.V4.View.GravityCompat.End ? "RIGHT" : "LEFT"));
            return GetChildAt(ChildCount - 1);
        }

        public bool IsDrawerOpen(int drawerGravity) => ChildCount >= 2 && open;

        public void OpenDrawer(int gravity) => MoveDrawer(gravity, true);

        public void CloseDrawer(int gravity) => MoveDrawer(gravity, false);

        /// <summary>Opens or closes the drawer, telling the listeners when it moves.</summary>
        void MoveDrawer(int gravity, bool opening)
        {
            var drawer = DrawerView(gravity);
            if (open == opening)
                return;
            open = opening;
            ShowDrawer(drawer);
            foreach (var listener in listeners.ToArray())
            {
                listener.OnDrawerSlide(drawer, opening ? 1f : 0f);
                if (opening)
                    listener.OnDrawerOpened(drawer);
                else
                    listener.OnDrawerClosed(drawer);
                listener.OnDrawerStateChanged(StateIdle);
            }
        }

        public partial interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);

            void OnDrawerSlide(View drawerView, float slideOffset);

            void OnDrawerStateChanged(int newState);
        }
    }
}
