/*
 * Shows one row per message group under a header in a RecyclerView: adapter position 0 is the
 * header, and position p shows MessageSentGroup[p - 1]. The header wording and icon depend on
 * Flags, with 0 for the history view and anything else for the archived view. DeleteItem and
 * ArchiveItem remove a group from the list at once, hand its day label on to the next group, and
 * show an undo Snackbar. UndoDelete reverses both steps. The database changes only in
 * ConfirmDelete, which runs when SnacksDismissed sees the bar time out or get replaced. Tapping a
 * row stores its group in App.MsgSent and opens MessageGroupsForSingleUsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Support.Design.Widget;
using Android.Support.V7.App;

using Java.Util;
using Com.Bumptech.Glide;
using Android.Text;
using Smart_SMS.Messages;

using ListViewAnimations;

namespace Smart_SMS.Adapter
{
    public class MessageGroupAdapter : RecyclerView.Adapter
    {
        private Activity CurrentContext;
        private List<MessageSentGroup> MessageSentGroup;
        /// <summary>
        /// Highest position already animated. It starts at -1 so the first bound view animates.
        /// </summary>
        private int LastPosition = -1;
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// Group removed by the last delete or archive, with its adapter position just below;
        /// UndoDelete uses both.
        /// </summary>
        public MessageSentGroup RecentlyDeletedItem;
        public int RecentlyDeletedItemPosition;
        /// <summary>
        /// 0 selects the history header; any other value selects the archived header.
        /// </summary>
        private int Flags;

        #region Constructor
        public MessageGroupAdapter(Activity CurrentContext, List<MessageSentGroup> MessageSentGroup, int Flag = 0)
        {
            this.CurrentContext = CurrentContext;
            this.MessageSentGroup = MessageSentGroup;
            Flags = Flag;
        }
        #endregion

        /// <summary>
        /// One extra row for the header at position 0.
        /// </summary>
        public override int ItemCount => MessageSentGroup.Count + 1;

        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return 0;
            else
                return 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int viewType = GetItemViewType(position);

            if (viewType == 1)
            {
                // Turns the adapter position into a list index. In this branch position is at
                // least 1, so for example position 3 reads MessageSentGroup[2].
                position = position == 0 ? 0 : position - 1;

                var MessageSentGroupData = MessageSentGroup[position];

                MessageSentGroupuHolder HeaderHolder = holder as MessageSentGroupuHolder;

                // Only the first group of a day shows the day label. DeleteItem and UndoDelete
                // move this flag when that group leaves or returns.
                if (MessageSentGroupData.ShouldBreifDayDisplay)
                {
                    HeaderHolder.BriefDay.Visibility = ViewStates.Visible;
                    HeaderHolder.BriefDay.Text = MessageSentGroupData.BreifDay;
                }
                else
                    HeaderHolder.BriefDay.Visibility = ViewStates.Gone;

                HeaderHolder.ContactName.Text = MessageSentGroupData.MessageTo;
                HeaderHolder.ContactTimeDate.Text = MessageSentGroupData.DateOrTime;
                HeaderHolder.ContactLastMessage.Text = MessageSentGroupData.Messages;
            }
            else
            {
                MessageSentGroupuHeaderHolder Holder = holder as MessageSentGroupuHeaderHolder;

                if (Flags == 0)
                {
                    Holder.HeaderTitle.Text = "SMART SMS HISTORY";
                    Holder.HeaderSubTitle.Text = "View the Message Log we have Gathered for you.";
                    Glide.With(CurrentContext).Load(Resource.Mipmap.arrow_up_icon).Into(Holder.HeaderImage);
                }
                else
                {
                    Holder.HeaderTitle.Text = "ARCHIVED SMS HISTORY";
                    Holder.HeaderSubTitle.Text = "View the Archived Message Log we have Gathered for you.";
                    Glide.With(CurrentContext).Load(Resource.Mipmap.Archive).Into(Holder.HeaderImage);
                }

            }

            // Here position is the list index for rows and 0 for the header, not the adapter
            // position.
            SetAnimation(holder.ItemView, position);
        }

        private void SetAnimation(View ViewToAnimate, int Position)
        {
            // Only positions beyond the highest one already animated run the effect. Each row
            // therefore animates when it first appears, not when scrolled back to.
            if (Position > LastPosition)
            {
                // Scales the view from nothing to full size around its centre.
                ScaleAnimation ScaleAnim = new ScaleAnimation(0f, 1f, 0f, 1f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);

                // NextInt(501) gives a value from 0 to 500 inclusive, so each view grows over a
                // random 0 to 500 ms.
                ScaleAnim.Duration = (new Java.Util.Random()).NextInt(501);
                ViewToAnimate.StartAnimation(ScaleAnim);
                LastPosition = Position;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;

            switch (viewType)
            {
                case (1):
                    itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_messages_sent_group, parent, false);

                    // The holder calls OnClickAdapter with its layout position, which counts the
                    // header.
                    MessageSentGroupuHolder viewHoler = new MessageSentGroupuHolder(itemView, OnClickAdapter);

                    return viewHoler;
            }
            itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_header, parent, false);

            MessageSentGroupuHeaderHolder headerholder = new MessageSentGroupuHeaderHolder(itemView);

            return headerholder;
        }

        public void DeleteItem(int position)
        {
            // position is the adapter position, so the group's list index is one less.
            int index = position - 1;
            RecentlyDeletedItem = this.MessageSentGroup[index];

            // If the removed group carried its day label, the next group inherits it so the day
            // keeps its header. For example, with A (Today, shown) followed by B (Today, hidden,
            // no text), deleting A leaves B showing Today.
            if (RecentlyDeletedItem.ShouldBreifDayDisplay)
            {
                int after = index + 1;
                if (after >= 0 && after < MessageSentGroup.Count)
                {
                    if (!MessageSentGroup[after].ShouldBreifDayDisplay)
                    {
                        MessageSentGroup[after].ShouldBreifDayDisplay = true;
                    }

                    if (string.IsNullOrEmpty(MessageSentGroup[after].BreifDay))
                    {
                        MessageSentGroup[after].BreifDay = RecentlyDeletedItem.BreifDay;
                    }
                    // A full rebind is needed because the next group's label changed as well as
                    // the list shrinking.
                    NotifyDataSetChanged();
                }
            }

            // Keeps the adapter position, not the list index; UndoDelete subtracts one when
            // reinserting.
            RecentlyDeletedItemPosition = position;
            this.MessageSentGroup.Remove(RecentlyDeletedItem);
            NotifyItemRemoved(position);
            ShowUndoSnackbar(false);
        }

        /// <summary>
        /// Does the same label handover and removal as DeleteItem; only the snackbar text and the
        /// later ConfirmDelete action differ.
        /// </summary>
        public void ArchiveItem(int position)
        {
            int index = position - 1;
            RecentlyDeletedItem = this.MessageSentGroup[index];
            if (RecentlyDeletedItem.ShouldBreifDayDisplay)
            {
                int after = index + 1;
                if (after >= 0 && after < MessageSentGroup.Count)
                {
                    if (!MessageSentGroup[after].ShouldBreifDayDisplay)
                    {
                        MessageSentGroup[after].ShouldBreifDayDisplay = true;
                    }

                    if (string.IsNullOrEmpty(MessageSentGroup[after].BreifDay))
                    {
                        MessageSentGroup[after].BreifDay = RecentlyDeletedItem.BreifDay;
                    }
                    NotifyDataSetChanged();
                }
            }

            RecentlyDeletedItemPosition = position;
            this.MessageSentGroup.Remove(RecentlyDeletedItem);
            NotifyItemRemoved(position);
            ShowUndoSnackbar(true);
        }

        private void ShowUndoSnackbar(bool IsArchive)
        {
            // The bar anchors to the SentHistory view of the hosting activity.
            var view = CurrentContext.FindViewById(Resource.Id.SentHistory);

            var msg = IsArchive ? "All Message Archived." : "All Message Deleted.";

            var snack = Snackbar.Make(view, msg, Snackbar.LengthIndefinite);

            snack.SetAction("Undo", v => {

                UndoDelete();
            });

            // 5000 ms overrides the indefinite length, so the bar times out after five seconds and
            // that timeout dismissal commits the change.
            snack.SetDuration(5000);
            // The callback captures the current RecentlyDeletedItem and the mode now, so a later
            // delete does not change what this bar commits.
            snack.AddCallback(new SnacksDismissed(this, IsArchive));
            snack.Show();
        }

        /// <summary>
        /// This reverses the day-label handover. The group now sitting at the removed group's index
        /// loses its label when it is of the same day, and the label returns with the reinserted group.
        /// </summary>
        private void UndoDelete()
        {
            if (RecentlyDeletedItem.ShouldBreifDayDisplay)
            {
                int after = RecentlyDeletedItemPosition - 1;
                // after is the list index the removed group had, now held by its former successor,
                // which gives its label back only if it is of the same day. Continuing the
                // example: A was at position 1 and B now sits at index 0 with Today, so B's label
                // is hidden and cleared, then A returns at index 0.
                if (after >= 0 && after < MessageSentGroup.Count && MessageSentGroup[after].BreifDay == RecentlyDeletedItem.BreifDay)
                {
                    if (MessageSentGroup[after].ShouldBreifDayDisplay)
                    {
                        MessageSentGroup[after].ShouldBreifDayDisplay = false;
                    }

                    if (!string.IsNullOrEmpty(MessageSentGroup[after].BreifDay))
                    {
                        MessageSentGroup[after].BreifDay = "";
                    }

                    NotifyDataSetChanged();
                }
            }

            // Reinserts at list index position - 1, then notifies at the adapter position.
            this.MessageSentGroup.Insert(this.RecentlyDeletedItemPosition - 1, RecentlyDeletedItem);
            NotifyItemInserted(RecentlyDeletedItemPosition);
        }

        private void OnClickAdapter(int position)
        {
            // ItemClick receives the adapter position, header included.
            ItemClick?.Invoke(this, position);

            // Subtracting one skips the header. The group is stored in App.MsgSent before the
            // detail screen starts.
            App.MsgSent = MessageSentGroup[position - 1];

            CurrentContext.StartActivity(typeof(MessageGroupsForSingleUsers));
        }

        private void ConfirmDelete(bool IsArchive, MessageSentGroup DeletedItem)
        {
            // Both statements touch only CALLLOG rows for the group's number that have FLAG 0 and
            // one of the four message call types. Archiving sets FLAG to 1; deleting removes the
            // rows.
            string sql = IsArchive ? "UPDATE CALLLOG SET FLAG = 1 WHERE (CALLTYPE = 'Message Sent' OR CALLTYPE = 'Message Failed' OR CALLTYPE = 'Message Delivered' OR CALLTYPE = 'Message Processed') AND FLAG = 0 AND CELLNUMBER = ?" : "DELETE FROM CALLLOG WHERE (CALLTYPE = 'Message Sent' OR CALLTYPE = 'Message Failed' OR CALLTYPE = 'Message Delivered' OR CALLTYPE = 'Message Processed') AND FLAG = 0 AND CELLNUMBER = ?";
            // A null MobileNumber is bound as an empty string.
            App.SmartDatabse.Sqldb.ExecSQL(sql, new Java.Lang.Object[] { DeletedItem.MobileNumber ?? "" });
        }

        #region ViewHolders
        public class MessageSentGroupuHolder : RecyclerView.ViewHolder
        {
            public TextView BriefDay { get; set; }
            public ImageView ContactIcon { get; set; }
            public TextView ContactName { get; set; }
            public TextView ContactTimeDate { get; set; }
            public TextView ContactLastMessage { get; set; }

            public MessageSentGroupuHolder(View convertView, Action<int> Listener) : base(convertView)
            {
                BriefDay = (TextView)convertView.FindViewById(Resource.Id.BriefDay);
                ContactIcon = (ImageView)convertView.FindViewById(Resource.Id.ContactIcon);
                ContactName = (TextView)convertView.FindViewById(Resource.Id.ContactName);
                ContactTimeDate = (TextView)convertView.FindViewById(Resource.Id.ContactLastTimeDate);
                ContactLastMessage = (TextView)convertView.FindViewById(Resource.Id.ContactLastMessage);

                // LayoutPosition is read at click time, so it reflects inserts and removals made
                // after binding.
                convertView.Click += (sender, e) => Listener(base.LayoutPosition);
            }

        }

        public class MessageSentGroupuHeaderHolder : RecyclerView.ViewHolder
        {
            public ImageView HeaderImage { get; set; }
            public TextView HeaderTitle { get; set; }
            public TextView HeaderSubTitle { get; set; }

            public MessageSentGroupuHeaderHolder(View convertView) : base(convertView)
            {
                HeaderImage = (ImageView)convertView.FindViewById(Resource.Id.HeaderImage);
                HeaderTitle = (TextView)convertView.FindViewById(Resource.Id.HeaderTitle);
                HeaderSubTitle = (TextView)convertView.FindViewById(Resource.Id.HeaderSubTitle);
            }
        }
        #endregion

        public class SnacksDismissed : Snackbar.Callback
        {
            private MessageGroupAdapter MessageGroupAdapter;
            private bool IsArchive;
            private MessageSentGroup DeletedItem;
            public SnacksDismissed(MessageGroupAdapter MessageGroupAdapter, bool IsArchive)
            {
                this.MessageGroupAdapter = MessageGroupAdapter;
                this.IsArchive = IsArchive;
                DeletedItem = MessageGroupAdapter.RecentlyDeletedItem;
            }

            public override void OnDismissed(Snackbar transientBottomBar, int e)
            {
                //The messages are only deleted or archived when the snackbar is dismissed through a timeout
                //or a consecutive snackbar (event code 2 = time out & code 4 = consecutive actions)

                if (e == DismissEventTimeout || e == DismissEventConsecutive)
                {
                    MessageGroupAdapter.ConfirmDelete(IsArchive, DeletedItem);
                }
            }

            public override void OnShown(Snackbar sb)
            {
                base.OnShown(sb);
            }
        }
    }
}
