/*
 * Shows the saved contact groups from the database as a searchable, checkable list and returns the
 * chosen ones to the caller. It hides the header, relabels the shared send button as IMPORT, and
 * hands the selection-bar views to ContactGroupAdapter, which does the selecting and returning.
 * The adapter is wrapped in a bottom-in animation adapter, and every text change re-filters it.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Smart_SMS.HelperClass;
using Smart_SMS.Messages.GroupContact.Adapter;
using Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared;
using System;
using System.Collections.Generic;


namespace Smart_SMS.Messages.GroupContact
{
    [Activity(Label = "Select Group")]
    public class SelectGroupActivity : AppCompatActivity, View.IOnTouchListener
    {
        private ListView ContactGroupListView;
        private EditText SearchContactGroup;
        private List<ContactGroupItems> ContactGroupItemsList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ContactGroup);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // All Desgins
            var ContactHeader = FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.ContactHeader);
            ContactHeader.Visibility = ViewStates.Gone;

            ContactGroupListView = FindViewById<ListView>(Resource.Id.ContactGroupListView);

            var SendAction = FindViewById<LinearLayout>(Resource.Id.SendAction);
            var InviteCount = FindViewById<TextView>(Resource.Id.InviteCount);
            var InviteNow = FindViewById<Button>(Resource.Id.InviteNow);
            InviteNow.Text = "IMPORT";
            var SendProgress = FindViewById<ProgressBar>(Resource.Id.SendProgress);
            var SelectAll = FindViewById<CheckBox>(Resource.Id.SelectAll);
            SearchContactGroup = FindViewById<EditText>(Resource.Id.SearchContactGroup);
            SearchContactGroup.SetOnTouchListener(this);
            // Get List
            ContactGroupItemsList = App.SmartDatabse.GetContactGroups();
            //  Intialize Adapter
            var ConAdapter = new ContactGroupAdapter(this, ContactGroupItemsList);
            ConAdapter.InitilizeControls(SendAction, InviteCount, InviteNow, SendProgress, SelectAll);
            var SwingBottomInAdapter = new SwingBottomInAnimationAdapter(ConAdapter);
            // The animation wrapper needs the list view so it can animate items as they appear.
            SwingBottomInAdapter.AbsListView = ContactGroupListView;

            //  Assign Adapter
            // Filter Event
            SearchContactGroup.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // Lower-casing here meets Filter's rule, since Filter compares against lower-cased
                // names.
                ConAdapter.Filter(SearchContactGroup.Text.ToLower());
            };

            ContactGroupListView.Adapter = SwingBottomInAdapter;
        }

        /// <summary>
        /// Clears the search field when a touch is released over its right-hand drawable.
        /// drawables[2] is the right one in Android's left, top, right, bottom order, so the layout
        /// must give the field one.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v == SearchContactGroup)
            {
                if (e.Action == MotionEventActions.Up)
                {
                    Drawable[] drawables = SearchContactGroup.GetCompoundDrawables();
                    int X = drawables[2].Bounds.Width();
                    // The tap zone is the icon's width measured in from the field's right edge.
                    // For example, Right 1000 and a 48 px icon clear the field for RawX from 952
                    // up. Emptying the text fires TextChanged, which restores the full list.
                    if (e.RawX >= (SearchContactGroup.Right - (X)))
                    {
                        SearchContactGroup.Text = "";
                        return true;
                    }
                }
            }
            // Other touches return false, so the field still takes focus and places its cursor as
            // usual.
            return false;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
