/*
 * Lets the user pick saved messages of one call type and store them as dynamic messages. The type
 * comes from the string in App.MessageType and becomes 1, 2 or 3. That number selects the rows
 * loaded into DynamicMessageAdapter and is written with each saved row. The search box filters the
 * adapter with lowercased text. Both the OK button and the done menu item call SaveMessages, which
 * inserts every entry in App.SelectedList into the DYNAMIC table and then closes the activity.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Database.Sqlite;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Views.Animations;
using Android.Widget;
using ListViewAnimations.Widget;
using Smart_SMS.HelperClass;
using Smart_SMS.Adapter;

namespace Smart_SMS.Messages
{
    [Activity(Label = "Select Messages", Theme = "@style/AppTheme.NoActionBar")]
    public class SelectDynamicMessage : AppCompatActivity, View.IOnClickListener
    {
        private FloatingActionButton OkNewDynamic, ImportNewDynamic;
        private RecyclerView DynamicRecycler;
        private DynamicMessageAdapter DynamicAdapter;
        private ProgressBar ProgressBar;
        private Android.Support.V7.Widget.SearchView SearchView;
        private InputMethodManager Input;
        /// <summary>
        /// Defaults to 1 (Incoming), which also applies when App.MessageType matches none of the
        /// three strings.
        /// </summary>
        private int MessageType = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_select_dynamic_message);

            Android.Support.V7.Widget.Toolbar toolbar = base.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Input = (InputMethodManager)GetSystemService(Context.InputMethodService);
            DynamicRecycler = base.FindViewById<RecyclerView>(Resource.Id.recycledynamic);
            DynamicRecycler.SetLayoutManager(new LinearLayoutManager(this));

            ImportNewDynamic = base.FindViewById<FloatingActionButton>(Resource.Id.importButton);
            // Only the OK button is shown here; the import button from the shared layout stays
            // hidden.
            ImportNewDynamic.Visibility = ViewStates.Gone;

            OkNewDynamic = base.FindViewById<FloatingActionButton>(Resource.Id.okButton);
            OkNewDynamic.Visibility = ViewStates.Visible;

            ProgressBar = base.FindViewById<ProgressBar>(Resource.Id.progressBar);
            OkNewDynamic.SetOnClickListener(this);

            // Maps Incoming to 1, Outgoing to 2 and Missed to 3. The same number is used for
            // loading below and for the TYPES column in SaveMessages.
            if (App.MessageType == "Incoming")
                MessageType = 1;
            else if (App.MessageType == "Outgoing")
                MessageType = 2;
            else if (App.MessageType == "Missed")
                MessageType = 3;

            // The list is loaded on the UI thread before the progress bar is hidden, so the bar is
            // gone by the time the screen is shown.
            DynamicAdapter = new DynamicMessageAdapter(this, App.SmartDatabse.GetAllMessageList(MessageType, 3));
            DynamicRecycler.SetAdapter(DynamicAdapter);
            ProgressBar.Visibility = ViewStates.Gone;
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.search_menu, menu);
            IMenuItem FindQuery = menu.FindItem(Resource.Id.action_search);
            Android.Views.View SetViewAction = FindQuery.ActionView;
            // JavaCast is needed because ActionView comes back as a plain Android view wrapper and
            // has to be treated as the support SearchView.
            SearchView = SetViewAction.JavaCast<Android.Support.V7.Widget.SearchView>();
            // Removing the width cap lets the expanded search field fill the toolbar.
            SearchView.MaxWidth = int.MaxValue;

            SearchView.QueryTextChange += (s, e) =>
            {
                // Text is lowercased before it reaches the adapter's Filter, so typing "Hi" and
                // "hi" filter the same way.
                DynamicAdapter.Filter(e.NewText.ToLower());
            };
            return base.OnCreateOptionsMenu(menu);
        }


        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.okButton:
                    SaveMessages();
                    break;
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
                Finish();
            else if (id == Resource.Id.action_done)
            {
                // SearchView is only assigned in OnCreateOptionsMenu, so this relies on the menu
                // having been created. The keyboard is hidden before the activity closes.
                Input.HideSoftInputFromWindow(SearchView.WindowToken, HideSoftInputFlags.None);
                SaveMessages();
            }
            return base.OnOptionsItemSelected(item);
        }
        public void SaveMessages()
        {
            // A null list or an empty list skips the inserts, but the activity still closes.
            if (App.SelectedList?.Count > 0)
            {
                foreach (DynamicMessage dm in App.SelectedList)
                {
                    using (ContentValues MyContents = new ContentValues())
                    {
                        // DBID holds the source message id, and FLAG starts at 0 for each new row.
                        MyContents.Put("DBID", dm.Id);
                        MyContents.Put("MESSAGE", dm.MessageText);
                        MyContents.Put("TYPES", MessageType);
                        MyContents.Put("FLAG", 0);
                        // With Conflict.Ignore, a row that breaks a table constraint is skipped
                        // instead of failing, and the loop moves on to the next selection.
                        App.SmartDatabse.Sqldb.InsertWithOnConflict("DYNAMIC", null, MyContents, Conflict.Ignore);
                    }
                }
            }
            Finish();
        }
    }
}
