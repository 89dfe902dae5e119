/*
 * Shows phone contacts as checkable rows and turns the ticked ones into one of three results.
 * GetView binds each row and stores the row's position on its checkbox, and OnClick reads that
 * position to flip the matching contact. The select-all box goes through OnCheckedChanged instead.
 * Both paths end in OnDataChanged, which rebuilds SelectedList and the bottom bar that the action
 * button acts on. Filter swaps ContactList for a subset of a full copy, so every position-based
 * lookup refers to the filtered list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.Design.Card;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Smart_SMS.ContactDisplay;
using Smart_SMS.Messages.GroupContact.Adapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Smart_SMS.Invitation
{
    /// <summary>
    /// List adapter for phone contacts with per-row checkboxes, a select-all box and a substring search. The action
    /// button hands the checked contacts on by the result type: 1 sends each the referral invitation by SMS, 2 adds
    /// them to the bulk message list, 3 returns their numbers to the caller.
    /// </summary>
    public class InvitationAdapter : BaseAdapter<ContactItemParam>, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// The list the rows show. Filter replaces it with a new list, so the positions change
        /// after every search.
        /// </summary>
        public List<ContactItemParam> ContactList;
        public Activity CurrentContext;
        /// <summary>
        /// Picks what the action button does in OnClick. Any value other than 1, 2 or 3 makes the
        /// button do nothing.
        /// </summary>
        public int ResultType;
        /// <summary>
        /// A full copy of the contacts, taken on the first Filter call, that every later search filters from.
        /// </summary>
        public List<ContactItemParam> TempListContact;

        // For Send
        public LinearLayout SendAction;
        public TextView InviteCount;
        public Button InviteNow;
        public ProgressBar SendProgress;
        public CheckBox SelectAll;
        /// <summary>
        /// Holds the ticked contacts of the visible list and is rebuilt only on a tick. After a
        /// search it keeps the earlier selection until the next tick, and from then on ticked
        /// contacts hidden by the search drop out of it.
        /// </summary>
        public List<ContactItemParam> SelectedList;

        /// <summary>
        /// The given list is kept as is, not copied, so the ticks cleared and set here change the
        /// caller's contact objects.
        /// </summary>
        public InvitationAdapter(Activity Con, List<ContactItemParam> ListContact, int ResultType)
        {
            CurrentContext = Con;
            ContactList = ListContact;
            // The cached contacts keep the ticks of an earlier pick, so the picker clears them.
            ContactList.ForEach(x => { x.IsChecked = false; });
            this.ResultType = ResultType;
            TempListContact = new List<ContactItemParam>();
            SelectedList = new List<ContactItemParam>();
        }

        /// <summary>
        /// Must run before any tick: OnDataChanged writes to SendAction and InviteCount, which stay
        /// null until this stores them.
        /// </summary>
        public void InitilizeControls(LinearLayout SendAction, TextView InviteCount, Button InviteNow, ProgressBar SendProgress, CheckBox SelectAll)
        {
            this.SendAction = SendAction;
            this.InviteCount = InviteCount;
            this.InviteNow = InviteNow;
            this.SendProgress = SendProgress;
            this.SelectAll = SelectAll;

            this.SelectAll.SetOnCheckedChangeListener(this);
            this.InviteNow.SetOnClickListener(this);
        }

        #region All Key override For Adapter

        public override ContactItemParam this[int position] { get { return ContactList[position]; } }

        public override int Count { get { return ContactList.Count; } }

        /// <summary>
        /// The id is the position in the current, possibly filtered, list, so it changes after a
        /// search and does not identify a contact.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = ContactList[position];

            ContactGroupAdapter.ViewHolder holder;
            // A row is inflated only when no recycled view is given. Its views are looked up once
            // and kept in the holder in the view's Tag.
            if (convertView == null)
            {
                convertView = CurrentContext.LayoutInflater.Inflate(Resource.Layout.ContactGroupCard, null);
                holder = new ContactGroupAdapter.ViewHolder()
                {
                    FirstLetter = convertView.FindViewById<TextView>(Resource.Id.FirstLetter),
                    ContactName = convertView.FindViewById<TextView>(Resource.Id.ContactName),
                    ContactPhone = convertView.FindViewById<TextView>(Resource.Id.ContactPhone),
                    ContactCircleLetter = convertView.FindViewById<MaterialCardView>(Resource.Id.ContactCircleLetter),
                    ContactCheck = convertView.FindViewById<CheckBox>(Resource.Id.ContactCheck)
                };
                // Listening for clicks means the Checked value set while binding never reaches
                // OnClick; only a user tap does.
                holder.ContactCheck.SetOnClickListener(this);
                convertView.Tag = holder;
            }
            else
            {
                holder = (ContactGroupAdapter.ViewHolder)convertView.Tag;
            }

            // A contact with no colour gets App.RandomColor. Darken keeps the darker of that
            // colour and the circle's background.
            holder.ContactCircleLetter.Background.SetColorFilter(Color.ParseColor(item.Color ?? App.RandomColor), PorterDuff.Mode.Darken);
            // A contact with no name shows '#'; otherwise the first character is upper-cased, e.g.
            // 'delta' gives 'D'.
            holder.FirstLetter.Text = string.IsNullOrEmpty(item.Name) ? "#" : item.Name.Substring(0, 1).ToUpper();
            holder.ContactName.Text = item.Name;
            holder.ContactPhone.Text = item.Phone;
            // The tag is reset on every bind because recycled views move to new positions.
            holder.ContactCheck.SetTag(Resource.Id.ContactCheck, position);
            holder.ContactCheck.Checked = item.IsChecked;

            return convertView;
        }

        #endregion

        #region For Search Part

        /// <summary>
        /// Rebuilds ContactList from the full copy, keeping contacts whose lower-cased name or number contains the
        /// text. Empty text keeps every contact.
        /// </summary>
        public void Filter(string SearchText)
        {
            // The full copy is taken once, on the first search, while ContactList still holds
            // every contact. If the list was empty then, the copy stays empty and is taken again
            // on the next search.
            if (TempListContact.Count == 0)
                TempListContact.AddRange(ContactList);
            // A new list is built, so the list passed to the constructor is never emptied.
            ContactList = new List<ContactItemParam>();
            foreach (ContactItemParam item in TempListContact)
            {
                // Only the name is lower-cased, so search text must already be lower case to match
                // names: 'al' finds 'Alpha' but 'Al' finds nothing by name. Numbers are compared
                // as stored, spacing included.
                if ((item.Name ?? "").ToLower().Contains(SearchText) || (item.Phone ?? "").Contains(SearchText))
                    ContactList.Add(item);
            }
            NotifyDataSetChanged();
        }

        #endregion

        #region Selection Part

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // Select-all marks only the contacts visible under the current filter.
            if (buttonView == SelectAll)
            {
                // Unticking select-all clears every visible tick, including those set one by one.
                ContactList.ForEach(x => { x.IsChecked = isChecked; });
            }
            NotifyDataSetChanged();
            OnDataChanged();
        }

        /// <summary>
        /// Derives the whole bottom bar from ContactList. The bar shows only while at least one
        /// visible contact is ticked, and three ticks read '3 Selected.'.
        /// </summary>
        public void OnDataChanged()
        {
            SelectedList = ContactList.Where(x => x.IsChecked).ToList();
            SendAction.Visibility = SelectedList.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            InviteCount.Text = SelectedList.Count + " Selected.";
        }

        #endregion

        public void OnClick(View v)
        {
            if (v == InviteNow)
            {
                // With no contact selected the tap is ignored, so no result path runs and the
                // screen stays open.
                if (SelectedList.Count == 0)
                    return;

                // Types 2 and 3 close the screen. Type 1 keeps it open and clears the sent ticks
                // when it is done.
                switch (ResultType)
                {
                    case 1:
                        SendInvitations();
                        break;
                    case 2:
                        AddToBulkList();
                        break;
                    case 3:
                        // The numbers go back in the 'SelectedContacts' extra with Result.Ok, and
                        // the calling activity gets them once this one finishes.
                        var ReturnIntent = new Intent();
                        ReturnIntent.PutStringArrayListExtra("SelectedContacts", SelectedList.Select(x => x.Phone).ToArray());
                        CurrentContext.SetResult(Result.Ok, ReturnIntent);
                        CurrentContext.Finish();
                        break;
                }
            }
            else if (v.Id == Resource.Id.ContactCheck)
            {
                // The checkbox already shows its new state when the click arrives, so its Checked
                // value is copied to the contact at the position GetView stored, in the current
                // list.
                int Position = (int)v.GetTag(Resource.Id.ContactCheck);
                CheckBox Checker = (CheckBox)v;
                ContactList[Position].IsChecked = Checker.Checked;
                NotifyDataSetChanged();
                OnDataChanged();
            }
        }

        /// <summary>
        /// Contacts already in the bulk list, matched by number, are not added twice.
        /// </summary>
        void AddToBulkList()
        {
            // The shared bulk list is created on first use.
            if (App.BulkItemContact == null)
                App.BulkItemContact = new List<ContactItemParam>();

            int Added = 0;
            foreach (ContactItemParam item in SelectedList)
            {
                // Duplicates are matched by the exact phone string, so the same number written
                // with and without spaces counts twice.
                if (!App.BulkItemContact.Any(x => x.Phone == item.Phone))
                {
                    // The contact objects themselves are added, so IsAdded is set on the same
                    // instances the picker shows.
                    item.IsAdded = true;
                    App.BulkItemContact.Add(item);
                    Added++;
                }
            }
            // The count covers only new numbers: ticking 5 where 2 are already listed shows '3
            // Contact(s) Added.'.
            Toast.MakeText(CurrentContext, Added + " Contact(s) Added.", ToastLength.Short).Show();
            CurrentContext.Finish();
        }

        /// <summary>
        /// The caller does not wait for this. The code after the await runs back on the UI thread,
        /// so it may touch the views.
        /// </summary>
        async void SendInvitations()
        {
            // The button is hidden while sending, so it cannot be pressed again mid-send.
            InviteNow.Visibility = ViewStates.Gone;
            SendProgress.Visibility = ViewStates.Visible;

            string Message = "Hey, I find Example Smart SMS APP very useful for Insurance Advisors.\n\nUse referral code '" + App.ReferralCodeToSent + "' while registering and get extra validity.\n\nDownload from http://downloads.example/profile/com.example.smartsms.apk";
            // The numbers are copied out before the background task starts, so ticks made during
            // sending don't change who receives the message.
            List<string> Numbers = SelectedList.Select(x => x.Phone).ToList();

            int Sent = await Task.Run(() =>
            {
                int Count = 0;
                SmsManager Manager = SmsManager.Default;
                // The message is split once into SMS-sized parts, and the same parts go to every
                // number.
                IList<string> Parts = Manager.DivideMessage(Message);
                foreach (string Number in Numbers)
                {
                    try
                    {
                        // No sent or delivery intents are passed, so Count counts numbers handed
                        // over without an exception, not messages confirmed sent.
                        Manager.SendMultipartTextMessage(Number, null, Parts, null, null);
                        Count++;
                    }
                    catch (Exception Ex)
                    {
                        // A failing number is logged and skipped, and the remaining numbers are
                        // still tried.
                        App.LogError(Ex);
                    }
                }
                return Count;
            });

            SendProgress.Visibility = ViewStates.Gone;
            InviteNow.Visibility = ViewStates.Visible;

            // The sent contacts are unticked, so a second tap does not invite them again.
            SelectedList.ForEach(x => { x.IsChecked = false; });
            NotifyDataSetChanged();
            OnDataChanged();
            // Reports Sent, so with five numbers where one threw it says 4.
            Toast.MakeText(CurrentContext, "Invitation Sent To " + Sent + " Contact(s).", ToastLength.Short).Show();
        }
    }
}
