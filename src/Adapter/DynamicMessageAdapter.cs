/*
 * Shows a list of stored message texts in a RecyclerView. The list's first element is drawn as a
 * header, and each other element is drawn as a message row whose controls depend on the item's
 * FromTypes. Taps come back through OnClick. A checkbox tap updates the item's IsChecked and
 * republishes the checked items to App.SelectedList. A delete tap removes the item from the list
 * at once and shows an undo Snackbar, but the database row stays until SnacksDismissed sees the
 * bar time out or get replaced. Filter rebuilds the shown list from a snapshot taken on its first
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.App;

using Com.Bumptech.Glide;
using Android.Text;
using Android.Telephony;

using Smart_SMS.HelperClass;

namespace Smart_SMS.Adapter
{
    /// <summary>
    /// The adapter itself is the click listener for every row's checkbox and delete icon, and each
    /// row's position travels in those views' tags.
    /// </summary>
    public class DynamicMessageAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        public Activity CurrentContext;
        public List<DynamicMessage> DynamicMessageList;
        /// <summary>
        /// Full copy of DynamicMessageList, taken by the first Filter call; it stays empty until
        /// then.
        /// </summary>
        public List<DynamicMessage> DynamicMessageSearchList;
        /// <summary>
        /// Last item removed by a delete tap. UndoDeletedMessage puts it back, and each
        /// SnacksDismissed copies it when created.
        /// </summary>
        private DynamicMessage RecentlyDeletedItem;
        /// <summary>
        /// List index of the last deletion; it is -1 until the first one.
        /// </summary>
        private int LastPosition = -1;

        public DynamicMessageAdapter()
        {

        }

        public DynamicMessageAdapter(Activity CurrentContext, List<DynamicMessage> DynamicMessageList)
        {
            this.CurrentContext = CurrentContext;
            this.DynamicMessageList = DynamicMessageList;
            // Each new adapter starts with an empty shared selection, so a screen that recreates
            // its adapter also drops the earlier checks.
            App.SelectedList = new List<DynamicMessage>();
            DynamicMessageSearchList = new List<DynamicMessage>();
        }

        /// <summary>
        /// Element 0 is counted too, because it is drawn as the header row rather than skipped.
        /// </summary>
        public override int ItemCount => DynamicMessageList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int viewType = GetItemViewType(position);

            if (viewType == 1)
            {
                var DynamicMessageData = DynamicMessageList[position];

                DynamicMessageBinder BindHolder = holder as DynamicMessageBinder;

                // FromTypes 1 is a read-only preview clipped to three lines. FromTypes 2 offers
                // only the delete icon. Any other value offers only the checkbox, with its stored
                // checked state.
                if (DynamicMessageData.FromTypes == 1)
                {
                    BindHolder.CheckBoxControl.Visibility = ViewStates.Gone;
                    BindHolder.DeleteBoxControl.Visibility = ViewStates.Gone;

                    BindHolder.MessageContent.Ellipsize = TextUtils.TruncateAt.End;
                    BindHolder.MessageContent.SetMaxLines(3);
                }
                else if (DynamicMessageData.FromTypes == 2)
                {
                    BindHolder.CheckBoxControl.Visibility = ViewStates.Gone;
                    BindHolder.DeleteBoxControl.Visibility = ViewStates.Visible;
                }
                else
                {
                    BindHolder.CheckBoxControl.Visibility = ViewStates.Visible;
                    BindHolder.DeleteBoxControl.Visibility = ViewStates.Gone;

                    BindHolder.ContentCheck.Checked = DynamicMessageData.IsChecked;
                }

                // The position is stored under each view's own id so OnClick can read it back with
                // v.GetTag(v.Id). Rows shifted by a deletion are rebound by
                // NotifyItemRangeChanged, which keeps these tags current.
                BindHolder.ContentCheck.SetTag(Resource.Id.ContentCheck, position);
                BindHolder.ContentDelete.SetTag(Resource.Id.ContentDelete, position);

                BindHolder.ContentCheck.SetOnClickListener(this);
                BindHolder.ContentDelete.SetOnClickListener(this);

                BindHolder.MessageContent.Text = DynamicMessageData.MessageText;

                SmsManager manager = SmsManager.Default;
                // DivideMessage splits the text into the SMS parts it would be sent as, so the
                // count is the number of SMS it costs. For example, a 170-character plain text
                // needs 2 parts, because multipart GSM segments hold 153 characters each.
                IList<String> encodedMsg = manager.DivideMessage(DynamicMessageData.MessageText);

                BindHolder.MsgLength.Text = string.Format("{0} Message(s)", encodedMsg.Count);
            }
            else
            {
                // The header row takes its wording from the FromTypes of element 0. Values other
                // than 2 and 3 leave the subtitle as the layout has it.
                var DynamicMessageData = DynamicMessageList?[position];

                DynamicMessageHolder Holder = holder as DynamicMessageHolder;

                if (DynamicMessageData.FromTypes == 2)
                    Holder.HeaderSubTitle.Text = "These are the message which you have selected to be sent on "
                        + App.MessageType + " type.";
                else if (DynamicMessageData.FromTypes == 3)
                    Holder.HeaderSubTitle.Text = "Select the messages you want to add in " +
                                            App.MessageType + " List.";
            }
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case (Resource.Id.ContentCheck):

                    int position = (int)v.GetTag(v.Id);
                    CheckBox checkboxType = (CheckBox)v;

                    if (checkboxType.Checked)
                        DynamicMessageList[position].IsChecked = true;
                    else
                        DynamicMessageList[position].IsChecked = false;
                    // Every row is rebound after the change. App.SelectedList is then rebuilt from
                    // the items whose IsChecked is set in the current list, which is the filtered
                    // one once Filter has run.
                    NotifyDataSetChanged();
                    OnDataChanged();
                    break;
                case (Resource.Id.ContentDelete):
                    // Removal is in memory only. The database row is deleted later by
                    // SnacksDismissed, so Undo just has to reinsert the object.
                    LastPosition = (int)v.GetTag(v.Id);
                    RecentlyDeletedItem = DynamicMessageList[LastPosition];
                    DynamicMessageList.Remove(RecentlyDeletedItem);
                    NotifyItemRemoved(LastPosition);
                    // Rebinds every row from the removed index to the end so their stored position
                    // tags drop by one. For example, deleting index 2 of 6 leaves 5 items and
                    // rebinds indexes 2 to 4.
                    NotifyItemRangeChanged(LastPosition, DynamicMessageList.Count - LastPosition);
                    ShowUndoSnackbar();
                    break;
            }
        }

        //Defining view types
        public override int GetItemViewType(int position)
        {
            // Position 0 is always the header (type 0); every other position is a message row
            // (type 1).
            if (position == 0)
                return 0;
            else
                return 1;
        }

        //Binding view to adapter if view is the message
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;

            // Only type 1 gets the message layout; any other type falls through to the header
            // layout.
            switch (viewType)
            {
                case (1):
                    itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_dynamic_message, parent, false);

                    DynamicMessageBinder viewHoler = new DynamicMessageBinder(itemView);

                    return viewHoler;
            }

            itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_header, parent, false);

            DynamicMessageHolder headerholder = new DynamicMessageHolder(itemView);

            return headerholder;
        }

        /// <summary>
        /// Assigns a new list to App.SelectedList instead of changing the old one, so anything
        /// still holding the previous list does not see the update.
        /// </summary>
        private void OnDataChanged()
        {
            App.SelectedList = DynamicMessageList.Where(x => x.IsChecked == true).ToList();
        }

        //To Delete the message
        private void DeleteMessage(DynamicMessage DeletedItem)
        {
            // Removes the stored row whose ID equals the item's Id. It is called only from
            // SnacksDismissed, once the undo chance has passed.
            string sql = "DELETE FROM DYNAMIC WHERE ID = " + DeletedItem.Id.ToString();
            App.SmartDatabse.Sqldb.ExecSQL(sql);
        }

        private void UndoDeletedMessage()
        {
            // Clamps the index so reinsertion still works if the list shrank meanwhile. For
            // example, LastPosition 5 with 3 items left reinserts at index 3, the end.
            LastPosition = Math.Min(LastPosition, DynamicMessageList.Count);
            DynamicMessageList.Insert(LastPosition, RecentlyDeletedItem);
            NotifyItemInserted(LastPosition);
            NotifyItemRangeChanged(LastPosition, DynamicMessageList.Count - LastPosition);
        }

        private void ShowUndoSnackbar()
        {
            // The bar anchors to the frmDynamicGroup view of the hosting activity, so that layout
            // must contain it.
            var view = CurrentContext.FindViewById(Resource.Id.frmDynamicGroup);
            var snack = Snackbar.Make(view, "Message Has Been Deleted.", Snackbar.LengthIndefinite);

            snack.SetAction("Undo", v => {

                UndoDeletedMessage();
            });

            // Setting 5000 ms replaces the indefinite length given to Make. The bar therefore
            // times out after five seconds, and that timeout dismissal triggers the database
            // delete.
            snack.SetDuration(5000);
            // The callback is created here so it captures this deletion's item before a later
            // delete overwrites RecentlyDeletedItem.
            snack.AddCallback(new SnacksDismissed(this));
            snack.Show();
        }

        public void Filter(string FilterText)
        {
            // Both sides are lowercased, so the match ignores case. For example, filter "Hi" keeps
            // a message "Say HI there".
            FilterText = FilterText.ToLower();

            // The full list is snapshotted once. Later calls filter from this snapshot, not from
            // the already narrowed list.
            if (DynamicMessageSearchList.Count == 0)
                DynamicMessageSearchList.AddRange(DynamicMessageList);

            DynamicMessageList.Clear();

            if (string.IsNullOrEmpty(FilterText))
                DynamicMessageList.AddRange(DynamicMessageSearchList);
            else
            {
                // Element 0 always survives, so the header row stays at position 0. Other items
                // need non-empty text that contains the filter.
                DynamicMessageList.AddRange(DynamicMessageSearchList.Where(x => x == DynamicMessageSearchList[0] || !string.IsNullOrEmpty(x.MessageText) && x.MessageText.ToLower().Contains(FilterText)).ToList());
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Holds the header row's views; OnBindViewHolder sets only the subtitle.
        /// </summary>
        public class DynamicMessageHolder : RecyclerView.ViewHolder
        {
            public ImageView HeaderImage { get; set; }
            public TextView HeaderTitle { get; set; }
            public TextView HeaderSubTitle { get; set; }

            public DynamicMessageHolder(View convertView) : base(convertView)
            {
                HeaderImage = (ImageView)convertView.FindViewById(Resource.Id.HeaderImage);
                HeaderTitle = (TextView)convertView.FindViewById(Resource.Id.HeaderTitle);
                HeaderSubTitle = (TextView)convertView.FindViewById(Resource.Id.HeaderSubTitle);
            }
        }

        public class SnacksDismissed : Snackbar.Callback
        {
            public DynamicMessageAdapter Adapter;
            private DynamicMessage DeletedItem;
            public SnacksDismissed(DynamicMessageAdapter adapter)
            {
                Adapter = adapter;
                DeletedItem = adapter.RecentlyDeletedItem;
            }

            public override void OnDismissed(Snackbar transientBottomBar, int e)
            {
                //The message is only deleted when the snackbar is dismissed through a timeout
                //or a consecutive snackbar (event code 2 = time out & code 4 = consecutive actions)

                if (e == DismissEventTimeout || e == DismissEventConsecutive)
                {
                    Adapter.DeleteMessage(DeletedItem);
                }
            }

            public override void OnShown(Snackbar sb)
            {
                base.OnShown(sb);
            }
        }

        /// <summary>
        /// Looks up each row view once, when the holder is created, so binding does not search the
        /// layout again.
        /// </summary>
        public class DynamicMessageBinder : RecyclerView.ViewHolder
        {
            public TextView MessageContent { get; set; }
            public LinearLayout CheckBoxControl { get; set; }
            public LinearLayout DeleteBoxControl { get; set; }
            public CheckBox ContentCheck { get; set; }
            public ImageView ContentDelete { get; set; }
            public TextView MsgLength { get; set; }


            public DynamicMessageBinder(View itemView) : base(itemView)
            {
                this.MessageContent = (TextView)itemView.FindViewById(Resource.Id.MessageContent);
                this.CheckBoxControl = (LinearLayout)itemView.FindViewById(Resource.Id.CheckBoxControl);
                this.DeleteBoxControl = (LinearLayout)itemView.FindViewById(Resource.Id.DeleteBoxControl);
                this.ContentCheck = (CheckBox)itemView.FindViewById(Resource.Id.ContentCheck);
                this.ContentDelete = (ImageView)itemView.FindViewById(Resource.Id.ContentDelete);
                this.MsgLength = (TextView)itemView.FindViewById(Resource.Id.msgLength);
            }
        }
    }
}
