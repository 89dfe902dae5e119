// Stand-in for the support library's Android.Support.V7.App.ActionBarDrawerToggle: ties a DrawerLayout to the toolbar's
// navigation button, which then opens and closes the drawer.
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
    using View = Android.Views.View;

    public partial class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawer;
        readonly Toolbar toolbar;

        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            drawer = drawerLayout;
            this.toolbar = toolbar;
            if (toolbar != null)
                toolbar.NavigationPressed = Toggle;
        }

        /// <summary>Whether the button shows the drawer as open (the arrow) or closed (the three lines).</summary>
        public bool ShowsOpen { get; private set; }

        /// <summary>Puts the button in step with the drawer.</summary>
        public void SyncState() => ShowsOpen = drawer.IsDrawerOpen(GravityCompat.Start);

        void Toggle()
        {
            if (drawer.IsDrawerOpen(GravityCompat.Start))
                drawer.CloseDrawer(GravityCompat.Start);
            else
                drawer.OpenDrawer(GravityCompat.Start);
        }

        public void OnDrawerClosed(View drawerView) => ShowsOpen = false;

        public void OnDrawerOpened(View drawerView) => ShowsOpen = true;

        public void OnDrawerSlide(View drawerView, float slideOffset) { }

        public void OnDrawerStateChanged(int newState) { }
    }
}
