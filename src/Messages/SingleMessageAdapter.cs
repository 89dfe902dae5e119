/*
 * Lists single sent messages and supports deleting or archiving them with a delay before anything
 * reaches the database. DeleteItem and ArchiveItem remove the row from the list at once and show a
 * snackbar with an Undo action. Undo puts the row back at its old index. The CALLLOG table changes
 * only when the snackbar times out or is replaced by another snackbar. At that point
 * SnacksDismissed calls ConfirmDelete, which either deletes the row or sets its FLAG to 1. Row
 * taps are raised through ItemClick.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Android.Provider.Telephony;

namespace Smart_SMS.Messages
{
    public class SingleMessageAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        private Activity CurrentContext;
        /// <summary>
        /// Raised with the tapped row's layout position.
        /// </summary>
        public event EventHandler<int> ItemClick;
        private List<MessageSentSingle> MsgList;
        /// <summary>
        /// Holds the last removed item and its index for Undo; each later removal overwrites both.
        /// </summary>
        public MessageSentSingle RecentlyDeletedItem;
        public int RecentlyDeletedItemPosition;

        public SingleMessageAdapter(Activity CurrentContext, List<MessageSentSingle> MsgList)
        {
            this.CurrentContext = CurrentContext;
            this.MsgList = MsgList;
        }

        public override int ItemCount => MsgList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MessageSentSingle item = MsgList[position];
            var ViewHolder = holder as MessageSentHolder;
            ViewHolder.SimInfo.Text = item.BySim;
            // Date and time are joined with a single space.
            ViewHolder.DateInfo.Text = item.SentOn + " " + item.SentAt;
            ViewHolder.MsgInfo.Text = item.Messages;
            ViewHolder.StatusInfo.Text = item.MsgStatus;
        }



        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.single_message_item, parent, false);
            var viewHolder = new MessageSentHolder(itemView, OnClick);
            return viewHolder;
        }

        public class MessageSentHolder : RecyclerView.ViewHolder
        {
            public TextView SimInfo { get; set; }
            public TextView DateInfo { get; set; }
            public TextView MsgInfo { get; set; }
            public TextView StatusInfo { get; set; }

            public MessageSentHolder(View convertView, Action<int> Listener) : base(convertView)
            {
                SimInfo = convertView.FindViewById<TextView>(Resource.Id.smssim);
                DateInfo = convertView.FindViewById<TextView>(Resource.Id.smsdate);
                MsgInfo = convertView.FindViewById<TextView>(Resource.Id.smsmessage);
                StatusInfo = convertView.FindViewById<TextView>(Resource.Id.status);
                // LayoutPosition is read at click time, so the value reflects where the row
                // currently sits on screen.
                convertView.Click += (sender, e) => Listener(base.LayoutPosition);
            }
        }
        public void DeleteItem(int Position)
        {
            // Only the list changes here. The database row stays until the snackbar callback
            // commits the change.
            RecentlyDeletedItem = MsgList[Position];
            RecentlyDeletedItemPosition = Position;
            MsgList.Remove(RecentlyDeletedItem);
            NotifyItemRemoved(Position);
            ShowUndoSnackbar(false);
        }
        public void ArchiveItem(int Position)
        {
            RecentlyDeletedItem = MsgList[Position];
            RecentlyDeletedItemPosition = Position;
            MsgList.Remove(RecentlyDeletedItem);
            NotifyItemRemoved(Position);
            ShowUndoSnackbar(true);
        }

        private void ShowUndoSnackbar(bool IsArchive)
        {
            View view = CurrentContext.FindViewById(Resource.Id.recycler);
            String Message = IsArchive ? "Message Archived." : "Message Deleted.";
            // LengthIndefinite is replaced by SetDuration(5000) below, so the bar closes on its
            // own after 5 seconds.
            var Snack = Android.Support.Design.Widget.Snackbar.Make(view, Message, Snackbar.LengthIndefinite);
            Snack.SetAction("Undo", (v) =>
            {
                UndoDelete();
            });
            Snack.SetDuration(5000);
            // The callback is created here, while RecentlyDeletedItem still points at the item
            // just removed.
            Snack.AddCallback(new SnacksDismissed(this, IsArchive));
            Snack.Show();
        }
        private void UndoDelete()
        {
            // Puts the item back at the index it was removed from, using the index saved by the
            // most recent removal.
            MsgList.Insert(RecentlyDeletedItemPosition, RecentlyDeletedItem);
            NotifyItemInserted(RecentlyDeletedItemPosition);
        }
        private void ConfirmDelete(bool IsArchive, MessageSentSingle DeletedItem)
        {
            string sql;
            // Archiving keeps the row and sets FLAG = 1; deleting removes the row from CALLLOG.
            if (IsArchive)
                sql = "UPDATE CALLLOG SET FLAG = 1 WHERE ID = ?";
            else
                sql = "DELETE FROM CALLLOG WHERE ID = ?";

            App.SmartDatabse.Sqldb.ExecSQL(sql, new Java.Lang.Object[] { DeletedItem.Id.ToString() });
        }

        public class SnacksDismissed : Snackbar.Callback
        {
            private SingleMessageAdapter SingleMessageAdapter;
            private bool IsArchive;
            private MessageSentSingle DeletedItem;

            public SnacksDismissed(SingleMessageAdapter SingleMessageAdapter, bool IsArchive)
            {
                this.SingleMessageAdapter = SingleMessageAdapter;
                this.IsArchive = IsArchive;
                // Copies the item when the callback is built, so a later removal that overwrites
                // RecentlyDeletedItem does not change which row this snackbar commits.
                DeletedItem = SingleMessageAdapter.RecentlyDeletedItem;
            }

            public override void OnDismissed(Snackbar transientBottomBar, int e)
            {
                // Commits only when the bar times out or is pushed out by a newer snackbar. An
                // Undo tap, a swipe-away or a manual dismiss writes nothing to the database.
                if (
                    e == Snackbar.Callback.DismissEventTimeout ||
                    e == Snackbar.Callback.DismissEventConsecutive
                    )
                {
                    SingleMessageAdapter.ConfirmDelete(IsArchive, DeletedItem);
                }
            }

            public override void OnShown(Snackbar sb)
            {
                base.OnShown(sb);
            }
        }


        private void OnClick(int position)
        {
            // Listeners receive the adapter as sender and the row position as the value.
            ItemClick?.Invoke(this, position);
            MessageSentSingle c = MsgList[position];
        }
    }
}
