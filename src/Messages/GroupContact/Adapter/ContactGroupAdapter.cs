/*
 * Backs the group picker list. Each contact group appears as a card with a tinted letter circle
 * and a checkbox, and each item's IsChecked flag tracks whether it is selected. A selection bar is
 * kept in step with those flags. InitilizeControls must run before any checkbox or select-all
 * event, because OnDataChanged writes to the bar's views and the constructor leaves them null. Row
 * clicks, select-all and Filter change the list or its flags, then call NotifyDataSetChanged to
 * redraw the checks. OnDataChanged then recounts the selection. The import button returns the
 * checked groups as the activity result.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Card;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Android.Widget;
using Smart_SMS.ContactDisplay;
using Smart_SMS.HelperClass;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Smart_SMS.Messages.GroupContact.Adapter
{
    public class ContactGroupAdapter : BaseAdapter<ContactGroupItems>, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener
    {
        public List<ContactGroupItems> ContactList;
        public Activity CurrentContext;
        /// <summary>
        /// Snapshot of the full list, filled on the first Filter call so that later searches can
        /// widen again.
        /// </summary>
        public List<ContactGroupItems> TempListContact;

        // For Send
        public LinearLayout SendAction;
        public TextView InviteCount;
        public Button InviteNow;
        public ProgressBar SendProgress;
        public CheckBox SelectAll;
        public List<ContactGroupItems> SelectedList;

        // Construtor To Assign Mandetory Values, Which Are Needed All Time
        public ContactGroupAdapter(Activity Con, List<ContactGroupItems> ListContact)
        {
            CurrentContext = Con;
            ContactList = ListContact;
            // When Filter Will Get Called
            TempListContact = new List<ContactGroupItems>();
            // Selected Values
            SelectedList = new List<ContactGroupItems>();
        }


        /// <summary>
        /// Stores the host's selection-bar views and makes this adapter the listener for select-all
        /// changes and for the import button.
        /// </summary>
        public void InitilizeControls(LinearLayout SendAction, TextView InviteCount, Button InviteNow, ProgressBar SendProgress, CheckBox SelectAll)
        {
            this.SendAction = SendAction;
            this.InviteCount = InviteCount;
            this.InviteNow = InviteNow;
            this.SendProgress = SendProgress;
            this.SelectAll = SelectAll;

            // Set On Check Chnage Listener
            this.SelectAll.SetOnCheckedChangeListener(this);
            // Set On Click
            this.InviteNow.SetOnClickListener(this);
        }

        public class ViewHolder : Java.Lang.Object
        {
            public MaterialCardView ContactCircleLetter;
            public TextView FirstLetter;
            public TextView ContactName, ContactPhone;
            public ContactGroupItems CommonData;
            public CheckBox ContactCheck;
        }

        #region All Key override For Adapter

        // 1. Indexer
        public override ContactGroupItems this[int position] { get { return ContactList[position]; } }
        // 2. List Count
        public override int Count { get { return ContactList.Count; } }

        // 3. To Access Each Invidual Object From List
        public override long GetItemId(int position)
        {
            return position;
        }

        // 4. Return Inflated View, This Is Very Important
        // This Method Create One View Only, And Later Reuse, Instead Of Creating All Objects
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = ContactList[position];

            ViewHolder holder;
            // Intialize Null View
            if (convertView == null)
            {
                convertView = CurrentContext.LayoutInflater.Inflate(Resource.Layout.ContactGroupCard, null);
                holder = new ViewHolder()
                {
                    FirstLetter = convertView.FindViewById<TextView>(Resource.Id.FirstLetter),
                    ContactName = convertView.FindViewById<TextView>(Resource.Id.ContactName),
                    ContactPhone = convertView.FindViewById<TextView>(Resource.Id.ContactPhone),
                    ContactCircleLetter = convertView.FindViewById<MaterialCardView>(Resource.Id.ContactCircleLetter),
                    ContactCheck = convertView.FindViewById<CheckBox>(Resource.Id.ContactCheck),
                    CommonData = item
                };
                // The position is stored under the checkbox's own id as the tag key, so OnClick
                // can tell which item was clicked.
                holder.ContactCheck.SetTag(Resource.Id.ContactCheck, position);
                // Set On Click For Checkbox
                holder.ContactCheck.SetOnClickListener(this);
                convertView.Tag = holder;
            }
            else
            {
                holder = (ViewHolder)convertView.Tag;
            }

            // Append Values Here
            holder.ContactCircleLetter.Background.SetColorFilter(Color.ParseColor(item.Color), PorterDuff.Mode.Darken);
            // A null group name leaves the letter blank. Any other name needs at least one
            // character.
            holder.FirstLetter.Text = item.GroupName?.Substring(0, 1).ToUpper();
            holder.ContactName.Text = item.GroupName;
            holder.ContactPhone.Text = item.MobileNumbers;
            // The tag is reset on every bind, because a recycled checkbox still carries the
            // position it was first inflated for.
            holder.ContactCheck.SetTag(Resource.Id.ContactCheck, position);
            if (item.IsChecked)
                holder.ContactCheck.Checked = true;
            else
                holder.ContactCheck.Checked = false;

            return convertView;
        }

        #endregion
        #region For Search Part

        /// <summary>
        /// SearchText is matched against the lower-cased group name, so the caller must pass it
        /// already lower-cased. An empty text matches every name, which brings back the whole
        /// snapshot.
        /// </summary>
        public void Filter(string SearchText)
        {
            // Only the first call copies the full list. Later calls filter from that copy, not
            // from the already narrowed ContactList.
            if (TempListContact.Count == 0)
                TempListContact.AddRange(ContactList);
            ContactList.Clear();
            // CLear All Values To Get Space, GC May not Immediately Clear
            ContactList = new List<ContactGroupItems>();
            foreach (ContactGroupItems item in TempListContact)
            {
                if (item.GroupName.ToLower().Contains(SearchText))
                    ContactList.Add(item);
            }
            NotifyDataSetChanged();
        }
        #endregion

        #region Selection Part
        // On Checked Changed
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // Select-all sets the flag only on items in the current, possibly filtered, list. For
            // example, with a search showing 2 of 5 groups, checking it marks just those 2.
            if (buttonView == SelectAll)
            {
                // Set Check On Or Of All 
                ContactList.ForEach(x => { x.IsChecked = isChecked; });
            }
            NotifyDataSetChanged();
            OnDataChanged();
        }


        // Handle On Changed, So That To Increase Count On Selected Item
        public void OnDataChanged()
        {
            // Only items in the current list are counted, so checked groups hidden by a search are
            // left out. For example, 3 checked items show the bar with "3 Selected."
            SelectedList = ContactList.Where(x => x.IsChecked).ToList();
            if (SelectedList.Count > 0)
            {
                // Show Something
                SendAction.Visibility = ViewStates.Visible;
                InviteCount.Text = SelectedList.Count.ToString() + " Selected.";
            }
            else
            {
                // Hide It
                SendAction.Visibility = ViewStates.Gone;
                InviteCount.Text = "0 Selected.";
            }
        }
        #endregion



        public void OnClick(View v)
        {
            // Get Individual Click Item
            if (v.Id == Resource.Id.InviteNow)
            {
                // Send Back To Click
                var ReturnIntent = new Intent();
                // Ids and names come from the same SelectedList in the same order, so index i in
                // both extras refers to one group.
                ReturnIntent.PutStringArrayListExtra("SelectedGroupsId", SelectedList.Select(x => x.Id.ToString()).ToArray());
                ReturnIntent.PutStringArrayListExtra("SelectedGroupsName", SelectedList.Select(x => x.GroupName.ToString()).ToArray());
                CurrentContext.SetResult(Result.Ok, ReturnIntent);
                CurrentContext.Finish();

            }
            // ELse Checkbox Clicked
            if (v.Id == Resource.Id.ContactCheck)
            {
                // Reads the position set in GetView and copies the checkbox's new state into that
                // item.
                int Position = (int)v.GetTag(Resource.Id.ContactCheck);
                Android.Widget.CheckBox Checker = (CheckBox)v;
                if (Checker.Checked)
                    ContactList[Position].IsChecked = true;
                else
                    ContactList[Position].IsChecked = false;
                NotifyDataSetChanged();
                OnDataChanged();
            }



        }


    }

}
