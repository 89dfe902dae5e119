/*
 * Hosts the scheduled-message screen: three tabbed fragments (Scheduled, Sent, Failed) in a
 * ViewPager, plus a floating button. The button marks App.IsScheduled and then opens the bulk
 * message composer.
 */
using System;
using Android.App;
using Android.Database;
using Android.Database.Sqlite;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Smart_SMS.Messages
{
    [Activity(Label = "Scheduled Messages", Theme = "@style/AppTheme.NoActionBar")]
    public class ScheduledMessages : AppCompatActivity
    {
        public Boolean IsAnimatingOut = false;
        private FloatingActionButton AddNewScheduleMessage;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_scheduled_messages);

            Android.Support.V7.Widget.Toolbar toolbar = base.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            TabLayout tabLayout = (TabLayout)FindViewById(Resource.Id.tabs);
            AddNewScheduleMessage = base.FindViewById<FloatingActionButton>(Resource.Id.scheduleMessage);
            ViewPager viewPager = base.FindViewById<ViewPager>(Resource.Id.viewPager);

            // Tabs appear in the order AddFragment is called, and each title comes from the second
            // argument.
            ViewPagerAdapter adapter = new ViewPagerAdapter(SupportFragmentManager);
            adapter.AddFragment(new Scheduled.ScheduledFragment(), "Scheduled");
            adapter.AddFragment(new Scheduled.SentFragment(), "Sent");
            adapter.AddFragment(new Scheduled.FailedFragment(), "Failed");
            viewPager.Adapter = adapter;
            // Creates one tab per adapter page, named with the adapter's titles, and keeps the
            // tabs and the swiping in step.
            tabLayout.SetupWithViewPager(viewPager);

            AddNewScheduleMessage.Click += FloatButton_Click;
        }
        void FloatButton_Click(object sender, EventArgs e)
        {
            // The flag is set before the launch, so it is already in place when BulkMessages
            // starts.
            App.IsScheduled = true;
            StartActivity(typeof(BulkMessages));
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // The toolbar's up arrow closes this activity; every item still goes to the base
            // handler.
            if (id == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
