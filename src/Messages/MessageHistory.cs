/*
 * Lists conversation groups from the database in two screens: MessageHistory, a single list, and
 * MessageHistoryTabs, which holds two tabs in a ViewPager. The groups are queried by flag: 0 for
 * the normal list and 1 for the archived tab. Each list starts a LoadMessages AsyncTask that calls
 * App.SmartDatabse.GroupMessages off the UI thread. The task then calls MessageOnLoadCompleted on
 * the UI thread, which binds a MessageGroupAdapter created with the same flag and attaches
 * swipe-to-delete for that adapter. Each screen has its own copy of LoadMessages, and the copies
 * differ only in the flag they query.
 */
using Android.App;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget.Helper;
using Smart_SMS.SendMessage;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Smart_SMS.Adapter;

namespace Smart_SMS.Messages
{
    [Activity(Label = "Message History")]
    public class MessageHistory : Android.Support.V7.App.AppCompatActivity, IOnMessageLoadComplete
    {
        RecyclerView MessageRecyclerHistory;
        MessageGroupAdapter CallAdapter;
        /// <summary>
        /// Menu items stored when the menu is inflated; they are null until OnCreateOptionsMenu
        /// runs.
        /// </summary>
        IMenuItem Archived;
        IMenuItem Messages;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.message_group_layout);
            // Depends on the activity theme providing an action bar, because no toolbar is set
            // here.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            MessageRecyclerHistory = FindViewById<RecyclerView>(Resource.Id.RecyclerMessageListView);
            MessageRecyclerHistory.SetLayoutManager(new LinearLayoutManager(this));
            MessageRecyclerHistory.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            // Starts the background load; the list stays empty until MessageOnLoadCompleted binds
            // an adapter.
            new LoadMessages(this).Execute();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.message_history_menu, menu);
            Archived = menu.FindItem(Resource.Id.GotoArchived);
            Messages = menu.FindItem(Resource.Id.GotoMessages);
            return base.OnCreateOptionsMenu(menu);
        }

        public void MessageOnLoadCompleted(List<MessageSentGroup> MsgList)
        {
            // Flag 0 passed to the adapter matches the GroupMessages(0) query in LoadMessages.
            CallAdapter = new MessageGroupAdapter(this, MsgList, 0);
            MessageRecyclerHistory.SetAdapter(CallAdapter);
            // The swipe callback gets the same adapter instance, so swipes act on the rows on
            // screen.
            ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new SwipeToDeleteCallback(this, CallAdapter));
            itemTouchHelper.AttachToRecyclerView(MessageRecyclerHistory);
        }

        /// <summary>
        /// Per-user callback required by the interface; this screen only loads groups.
        /// </summary>
        public void OnUserMessageLoadCompleted(List<MessageSentSingle> MsgList)
        {

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes the screen, and the item still reaches the base class.
            if (item.ItemId == Android.Resource.Id.Home) Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Fetches flag 0 groups on a worker thread, then hands them to the listener on the UI
        /// thread.
        /// </summary>
        public class LoadMessages : Android.OS.AsyncTask
        {
            IOnMessageLoadComplete OnMessageComplete;
            List<MessageSentGroup> MsgList;
            public LoadMessages(IOnMessageLoadComplete OnMessageComplete)
            {
                this.OnMessageComplete = OnMessageComplete;
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                MsgList = App.SmartDatabse.GroupMessages(0);
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                OnMessageComplete.MessageOnLoadCompleted(MsgList);
            }
        }
    }


    [Activity(Label = "Message History")]
    public class MessageHistoryTabs : Android.Support.V7.App.AppCompatActivity
    {
        TabLayout MessageTabLayout;
        ViewPager MessagePager;
        MessageHistoryFragment MsgHistory;
        ArchivedMessageHistoryFragment ArchiveMsgHistory;
        /// <summary>
        /// Holds the pages in two parallel lists. AddFragment appends to both, so a position
        /// indexes a fragment and its title together, and Count is the number of fragments added.
        /// </summary>
        public class ViewPagerAdapter : FragmentPagerAdapter
        {
            public ViewPagerAdapter(Android.Support.V4.App.FragmentManager Manager) : base(Manager)
            {
            }
            
            IList<Android.Support.V4.App.Fragment> FragmentList = new List<Android.Support.V4.App.Fragment>();
            IList<string> FragmentTitleList = new List<string>();
            public override int Count
            {
                get => FragmentList.Count;
            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                return FragmentList[position];
            }

            /// <summary>
            /// FragmentPagerAdapter builds its fragment tags from this id, so each position maps to
            /// a stable fragment as long as pages are added in the same order.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // Wraps the .NET title in a Java string, as the framework expects a Java
                // CharSequence.
                return new Java.Lang.String(FragmentTitleList[position]);
            }

            public void AddFragment(Android.Support.V4.App.Fragment fragment, String title)
            {
                FragmentList.Add(fragment);
                FragmentTitleList.Add(title);
            }
        }

        /// <summary>
        /// Tab of non-archived groups (flag 0). It loads its list each time its view is created.
        /// </summary>
        public class MessageHistoryFragment : Android.Support.V4.App.Fragment, IOnMessageLoadComplete
        {
            MessageGroupAdapter ItemAdapter;
            RecyclerView MessageRecyclerHistory;
            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
            }

            public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                // attachToRoot is false because the ViewPager attaches the page view itself.
                var view = inflater.Inflate(Resource.Layout.message_group_layout, container, false);
                MessageRecyclerHistory = view.FindViewById<RecyclerView>(Resource.Id.RecyclerMessageListView);
                MessageRecyclerHistory.SetLayoutManager(new LinearLayoutManager(Context));
                MessageRecyclerHistory.AddItemDecoration(new DividerItemDecoration(Context, DividerItemDecoration.Vertical));
                // Runs on every view creation, so returning to this page reloads the groups from
                // the database.
                new LoadMessages(this).Execute();
                return view;
            }

            public void MessageOnLoadCompleted(List<MessageSentGroup> MsgList)
            {
                // The hosting Activity is the adapter's context, and Context is passed to the
                // swipe callback.
                ItemAdapter = new MessageGroupAdapter(Activity, MsgList, 0);
                MessageRecyclerHistory.SetAdapter(ItemAdapter);
                ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new SwipeToDeleteCallback(Context, ItemAdapter));
                itemTouchHelper.AttachToRecyclerView(MessageRecyclerHistory);
            }

            public void OnUserMessageLoadCompleted(List<MessageSentSingle> MsgList)
            {

            }
            /// <summary>
            /// Same task as MessageHistory.LoadMessages: it queries flag 0 groups and reports to
            /// this fragment.
            /// </summary>
            public class LoadMessages : Android.OS.AsyncTask
            {
                IOnMessageLoadComplete OnMessageComplete;
                List<MessageSentGroup> MsgList;
                public LoadMessages(IOnMessageLoadComplete OnMessageComplete)
                {
                    this.OnMessageComplete = OnMessageComplete;
                }

                protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
                {
                    MsgList = App.SmartDatabse.GroupMessages(0);
                    return null;
                }

                protected override void OnPostExecute(Java.Lang.Object result)
                {
                    base.OnPostExecute(result);
                    // MsgList is filled by DoInBackground before this runs on the UI thread.
                    OnMessageComplete.MessageOnLoadCompleted(MsgList);
                }
            }
        }

        /// <summary>
        /// Tab of archived message groups; apart from loading and passing flag 1, it is the same as
        /// MessageHistoryFragment.
        /// </summary>
        public class ArchivedMessageHistoryFragment : Android.Support.V4.App.Fragment, IOnMessageLoadComplete
        {
            MessageGroupAdapter ItemAdapter;
            RecyclerView MessageRecyclerHistory;
            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
            }

            public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                var view = inflater.Inflate(Resource.Layout.message_group_layout, container, false);
                MessageRecyclerHistory = view.FindViewById<RecyclerView>(Resource.Id.RecyclerMessageListView);
                MessageRecyclerHistory.SetLayoutManager(new LinearLayoutManager(Context));
                MessageRecyclerHistory.AddItemDecoration(new DividerItemDecoration(Context, DividerItemDecoration.Vertical));
                new LoadMessages(this).Execute();
                return view;
            }

            public void MessageOnLoadCompleted(List<MessageSentGroup> MsgList)
            {

                // Flag 1 tells the adapter that these rows are archived groups, matching the query
                // below.
                ItemAdapter = new MessageGroupAdapter(Activity, MsgList, 1);
                MessageRecyclerHistory.SetAdapter(ItemAdapter);
                ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new SwipeToDeleteCallback(Context, ItemAdapter));
                itemTouchHelper.AttachToRecyclerView(MessageRecyclerHistory);
            }

            public void OnUserMessageLoadCompleted(List<MessageSentSingle> MsgList)
            {

            }

            public class LoadMessages : Android.OS.AsyncTask
            {
                IOnMessageLoadComplete OnMessageComplete;
                List<MessageSentGroup> MsgList;
                public LoadMessages(IOnMessageLoadComplete OnMessageComplete)
                {
                    this.OnMessageComplete = OnMessageComplete;
                }

                protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
                {
                    // Flag 1 selects the archived groups.
                    MsgList = App.SmartDatabse.GroupMessages(1);
                    return null;
                }

                protected override void OnPostExecute(Java.Lang.Object result)
                {
                    base.OnPostExecute(result);
                    OnMessageComplete.MessageOnLoadCompleted(MsgList);
                }
            }
        }
        /// <summary>
        /// Builds the two tabs. Fragments are added in order, so "MESSAGE" is position 0 and
        /// "ARCHIVED" is position 1.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.message_history_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            MessageTabLayout = FindViewById<TabLayout>(Resource.Id.MessageTabLayout);
            MessagePager = FindViewById<ViewPager>(Resource.Id.MessagePager);
            ViewPagerAdapter pagerAdapter = new ViewPagerAdapter(SupportFragmentManager);
            MsgHistory = new MessageHistoryFragment();
            ArchiveMsgHistory = new ArchivedMessageHistoryFragment();
            pagerAdapter.AddFragment(MsgHistory, "MESSAGE");
            pagerAdapter.AddFragment(ArchiveMsgHistory, "ARCHIVED");
            // The adapter is set only after both pages are added, since Count is read from the
            // fragment list.
            MessagePager.Adapter = pagerAdapter;
            // Builds one tab for each page, using GetPageTitleFormatted for the labels.
            MessageTabLayout.SetupWithViewPager(MessagePager);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes the tabbed screen.
            if (item.ItemId == Android.Resource.Id.Home) Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
