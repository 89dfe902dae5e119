/*
 * Two activities list contacts. ManageContact shows the database entries for the current
 * App.ExceptionType through an animated adapter and filters them from a toolbar search view. It
 * passes activity results to a static handler on ContactItemAdapter. NewDisplayContact shows
 * device contacts, loaded once into App.ContactList, deduplicated and sorted by name. They are
 * displayed through InvitationAdapter, which drives the footer, count, import button, progress bar
 * and select-all box. Its search field refilters on each change, and tapping its right-hand
 * drawable clears the text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Smart_SMS.Invitation;
using static Android.App.ActionBar;

namespace Smart_SMS.ContactDisplay
{
    [Activity(Label = "Manage Contact")]
    public class ManageContact : AppCompatActivity, View.IOnClickListener
    {
        ContactItemAdapter ConAdapter;
        Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter AnimAdapt;
        ListView ContactListView;
        List<ContactItemParam> ConList;
        Android.Support.V7.Widget.SearchView SearchView;
        Android.Support.Design.Widget.FloatingActionButton NewContact;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ManageContact);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // A WhiteListed ExceptionType shows the selected list; any other value shows the
            // blocked list.
            if (App.ExceptionType == (int)Activities.ExceptionType.WhiteListed) SupportActionBar.Title = "Selected Contact";
            else SupportActionBar.Title = "Blocked Contact";
            ContactListView = FindViewById<ListView>(Resource.Id.ContactListView);
            NewContact = FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.NewContact);
            // ConList holds the full, unfiltered list and is handed back to the adapter on every
            // search.
            ConList = App.SmartDatabse.GetExceptionData(App.ExceptionType);
            ConAdapter = new ContactItemAdapter(this, ConList);
            // The animation adapter wraps ConAdapter and needs the list view set before it becomes
            // the list's adapter.
            AnimAdapt = new Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter(ConAdapter) { AbsListView = ContactListView };
            ContactListView.Adapter = AnimAdapt;
            NewContact.SetOnClickListener(this);
            
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.SearchMenu, menu);
            IMenuItem SearchItem = menu.FindItem(Resource.Id.SearchItem);
            Android.Views.View ActionView = SearchItem.ActionView;
            SearchView = ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            // An unlimited width lets the expanded search view fill the toolbar.
            SearchView.MaxWidth = Int32.MaxValue;
            SearchView.QueryTextChange += (s, e) =>
            {
                // The query is lower-cased, and the full ConList is passed each time, so removing
                // characters widens the results again.
                ConAdapter.Filter(e.NewText.ToLower(),ConList);
            };
            return base.OnCreateOptionsMenu(menu);
        }

        public void OnClick(View v)
        {
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Up finishes this activity; base handling still runs afterwards.
                case Android.Resource.Id.Home:
                    Finish();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Results are routed to the static ContactItemAdapter handler; the base implementation
            // is not called.
            ContactItemAdapter.OnActivityResult(requestCode, resultCode, data);
        }
    }

    [Activity(Label = "Add Contact")]
    public class NewDisplayContact : AppCompatActivity, View.IOnTouchListener
    {
        ListView ContactList;
        List<ContactItemParam> ConList;
        EditText SearchContact;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewContactDisplay);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CardView CardView = FindViewById<CardView>(Resource.Id.ObjCard);
            CardView.Visibility = ViewStates.Gone;
            ContactList = FindViewById<ListView>(Resource.Id.ContactListView);
            ConList = new List<ContactItemParam>();
            LinearLayout Footer = FindViewById<LinearLayout>(Resource.Id.Footer);
            TextView Count = FindViewById<TextView>(Resource.Id.SelectedCount);
            Button ButtonImport = FindViewById<Button>(Resource.Id.Import);
            ProgressBar BarContact = FindViewById<ProgressBar>(Resource.Id.ProgressBarContact);
            CheckBox SelectAll = FindViewById<CheckBox>(Resource.Id.SelecttAll);
            ImageView Search = FindViewById<ImageView>(Resource.Id.Search);
            SearchContact = FindViewById<EditText>(Resource.Id.SearchEdit);
            ButtonImport.Text = "IMPORT";
            SearchContact.SetOnTouchListener(this);
            // ConList was created empty just above, so this block runs on every OnCreate.
            if (ConList.Count == 0)
            {
                // Device contacts are read only when the shared App.ContactList is empty; later
                // openings reuse it.
                if (App.ContactList.Count == 0)
                    App.GetContactList(this, out App.ContactList);
                ConList = App.ContactList;
                // Distinct and OrderBy build new lists, so App.ContactList itself is not
                // deduplicated or reordered.
                ConList = ConList.Distinct().ToList();
                ConList = ConList.OrderBy(x => x.Name).ToList();

            }
            var ConAdapter = new Smart_SMS.Invitation.InvitationAdapter(this, ConList, App.ResultType);
            ConAdapter.InitilizeControls(Footer, Count, ButtonImport, BarContact, SelectAll);
            var AnimAdapt = new Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter(ConAdapter) { AbsListView = ContactList };
            // Clearing the text through OnTouch also fires this handler, which resets the filter.
            SearchContact.TextChanged += delegate {
                ConAdapter.Filter(SearchContact.Text.ToLower());
            };
            ContactList.Adapter = AnimAdapt;
        }
        public bool OnTouch(View v, MotionEvent e)
        {
            const int DRAWABLE_RIGHT = 2;
            if (v == SearchContact)
            {
                if (e.Action == MotionEventActions.Up)
                {
                    // Index 2 of GetCompoundDrawables is the right drawable. With Right at 1000
                    // and a 48-pixel drawable, a release at RawX 952 or more counts as a clear
                    // tap.
                    if (e.RawX >= (SearchContact.Right - SearchContact.GetCompoundDrawables()[DRAWABLE_RIGHT].Bounds.Width()))
                    {
                        SearchContact.Text = "";
                        return true;
                    }
                }
            }
            // Returning false lets the EditText handle the touch normally, for focus and cursor
            // placement.
            return false;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
