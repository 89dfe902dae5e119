/*
 * Lists the stored messages for the message type named in App.MessageType, with a button that
 * opens SelectDynamicMessage to add more. The type string becomes a numeric code, the list is
 * loaded from App.SmartDatabse, and DynamicMessageAdapter shows it. StartCount makes OnResume
 * reload the list only on resumes after the first one.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.Bumptech.Glide;

using Smart_SMS.Adapter;
using Smart_SMS.HelperClass;

namespace Smart_SMS.Messages
{
    [Activity(Label = "", Theme = "@style/AppTheme.NoActionBar")]
    public class DynamicMessageActivity : AppCompatActivity, View.IOnClickListener
    {
        RecyclerView DynamicRecycler;
        FloatingActionButton ImportNewDynamic;
        DynamicMessageAdapter DynamicAdapter;
        ProgressBar ProgressBar;
        List<DynamicMessage> DynamicNewList;
        /// <summary>
        /// 1, 2 or 3 for Incoming, Outgoing and Missed; it stays 1 for any other App.MessageType.
        /// </summary>
        private int MessageType = 1;
        private int StartCount = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_dynamic_message);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            DynamicRecycler = FindViewById<RecyclerView>(Resource.Id.DynamicRecycler);
            DynamicRecycler.SetLayoutManager(new LinearLayoutManager(this));

            ImportNewDynamic = FindViewById<FloatingActionButton>(Resource.Id.ImportNewDynamic);
            ProgressBar = FindViewById<ProgressBar>(Resource.Id.DynamicProgressBar);

            ImportNewDynamic.SetOnClickListener(this);

            if (App.MessageType == "Incoming") MessageType = 1;
            else if (App.MessageType == "Outgoing") MessageType = 2;
            else if (App.MessageType == "Missed") MessageType = 3;

            SupportActionBar.Title = App.MessageType + " Messages";

            // The list is loaded synchronously, before the progress bar is hidden.
            DynamicNewList = App.SmartDatabse.GetDynamicList(MessageType, 2, 0);
            DynamicAdapter = new DynamicMessageAdapter(this, DynamicNewList);
            DynamicRecycler.SetAdapter(DynamicAdapter);
            ProgressBar.Visibility = ViewStates.Gone;

            StartCount = 1;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // OnCreate sets StartCount to 1 and the first OnResume follows it, so that resume
            // skips the reload. For example: create sets 1, the first resume moves 1 to 2, and
            // returning from SelectDynamicMessage finds 2, reloads, and moves to 3.
            if (StartCount > 1)
            {
                DynamicNewList = App.SmartDatabse.GetDynamicList(MessageType, 2, 0);
                // The new adapter also clears App.SelectedList in its constructor.
                DynamicAdapter = new DynamicMessageAdapter(this, DynamicNewList);
                DynamicRecycler.SetAdapter(DynamicAdapter);
            }

            StartCount++;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case (Resource.Id.ImportNewDynamic):
                    StartActivity(typeof(SelectDynamicMessage));
                    break;
            }
        }

        //This event will fire when the back or home button is clicked.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home finishes the activity; the base handler still runs afterwards.
            if (item.ItemId == Android.Resource.Id.Home)
                this.Finish();

            return base.OnOptionsItemSelected(item);
        }
    }
}
