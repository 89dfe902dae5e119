/*
 * Sets up a screen with an up arrow in the action bar and a tab bar linked to a view pager.
 * OnCreate only inflates the layout and finds the two views. SetUpTabLayout fills the pager with
 * three titled pages and links the tabs to it; it uses both views, so it must run after OnCreate.
 */
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;

using Java.Nio;
using Java.Nio.Charset;

using Com.Bumptech.Glide;

using ListViewAnimations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using Smart_SMS.Adapter;
using Smart_SMS.HelperClass;

namespace Smart_SMS.Messages
{
    [Activity(Label = "Custome Message")]
    public class CustomeMessage : AppCompatActivity
    {
        TabLayout TabLayout;
        ViewPager ViewPager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.activity_custome_message);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            TabLayout = (TabLayout)FindViewById(Resource.Id.tabs);
            ViewPager = (ViewPager)FindViewById(Resource.Id.viewpager); 
        }

        void SetUpTabLayout()
        {
            var adapter = new ViewPagerAdapter(SupportFragmentManager);
            adapter.AddFragment(null, "Home");
            adapter.AddFragment(null, "Trending");
            adapter.AddFragment(null, "Friends");

            ViewPager.Adapter = adapter;
            // With three pages, keeping up to two off-screen pages on each side retains all of
            // them.
            ViewPager.OffscreenPageLimit = 2;

            TabLayout.SetupWithViewPager(ViewPager);
        }
    }
}
