/*
 * Shows already-sent scheduled messages as cards, each with a delete button and a resend button.
 * Every bind stores the row position in each button's tag, keyed by that button's own id. A single
 * OnClick then dispatches on the view id: delete removes the SMSSCHEDULE row and the list entry,
 * and resend sets the row's STATUS back to 0 and broadcasts its ScheduleId to
 * SMSSchedulerReceiver. The list is the same object SentFragment holds, so a removal here changes
 * it there too.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Views;
using Android.Support.Annotation;
using Android.Content;

namespace Smart_SMS.Scheduled
{
    public class RecyclerSentItemAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        /// <summary>
        /// Used as the context for the resend broadcast and for the toasts.
        /// </summary>
        Android.App.Activity CurrentContext;
        List<ScheduleItemParam> ItemList;

        public RecyclerSentItemAdapter(Android.App.Activity act, List<ScheduleItemParam> items)
        {
            CurrentContext = act;
            ItemList = items;
        }

        public override int ItemCount
        {
            get { return ItemList.Count; }
        }

        /// <summary>
        /// The cast always succeeds because OnCreateViewHolder creates only SentViewHolder.
        /// Recycled views get fresh tags and the same listener on every bind.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ScheduleItemParam itm = ItemList[position];
            SentViewHolder scheduleviewholder = holder as SentViewHolder;

            scheduleviewholder.ScheduledTime.Text = DateFormat(itm.ScheduleDate) + " - " + TimeFormat (itm.ScheduleTime);
            scheduleviewholder.ScheduledMessages.Text = itm.ScheduleMessages;
            scheduleviewholder.ScheduledNumbers.Text = itm.ScheduleNumbers;
            // The tag key is the button's resource id, and OnClick reads it back with that same
            // id.
            scheduleviewholder.DeleteSchedule.SetTag(Resource.Id.DeleteButton, holder.AdapterPosition);
            scheduleviewholder.ReSendNow.SetTag(Resource.Id.CallButton, holder.AdapterPosition);
            scheduleviewholder.DeleteSchedule.SetOnClickListener(this);
            scheduleviewholder.ReSendNow.SetOnClickListener(this);
        }

        /// <summary>
        /// A value in exact year-month-day form with dashes becomes day, abbreviated month name and
        /// year in the current culture; any other text is shown unchanged.
        /// </summary>
        private string DateFormat(string Date)
        {
            DateTime dv;

            bool dt = DateTime.TryParseExact(Date, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dv);

            if (dt)
            {
                return dv.ToString("dd MMM yyyy");
            }
            else
            {
                return Date;
            }
        }

        /// <summary>
        /// Parses with the current culture and prints 12-hour time with the AM/PM designator, so
        /// 14:05 becomes 02:05 PM under an English culture. Text that fails to parse is shown as
        /// stored.
        /// </summary>
        private string TimeFormat(string Time)
        {
            DateTime dv;
                        
            bool dt = DateTime.TryParse(Time, out dv);

            if (dt)
            {
                return dv.ToString("hh:mm tt");
            }
            else
            {
                return Time;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SentScheduleCardView, parent, false);

            SentViewHolder result = new SentViewHolder(v);

            return result;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.DeleteButton:
                    // The position comes from the tag set at the last bind, not from the view's
                    // place on screen.
                    int position = (int)v.GetTag(Resource.Id.DeleteButton);
                    ScheduleItemParam itm = ItemList[position];

                    DeleteScheduledMessage(itm);
                    return;
                case Resource.Id.CallButton:
                    position = (int)v.GetTag(Resource.Id.CallButton);
                    itm = ItemList[position];

                    // STATUS 0 is the status ScheduledFragment lists. The item stays in this
                    // adapter's list until the view is built again.
                    string UpdateSql = "UPDATE SMSSCHEDULE SET STATUS = 0 WHERE ID = ?";
                    App.SmartDatabse.Sqldb.ExecSQL(UpdateSql, new Java.Lang.Object[] { itm.Id });
                    
                    // The receiver is given ScheduleId, whereas the SQL statements in this adapter
                    // key on Id.
                    Intent cl = new Intent(CurrentContext, typeof(evroren.smartsms.SMSSchedulerReceiver));
                    cl.PutExtra("SCHEDULE_ID", itm.ScheduleId);
                    CurrentContext.SendBroadcast(cl);
                    Android.Widget.Toast.MakeText(CurrentContext, "Message Has Been Processed Again.", Android.Widget.ToastLength.Long).Show();
                    return;
            }
        }

        /// <summary>
        /// Deletes by Id, then removes that same object from the shared list.
        /// </summary>
        private void DeleteScheduledMessage([NonNull] ScheduleItemParam itm)
        {
            string SqlToExec = "DELETE FROM SMSSCHEDULE WHERE ID = ?";

            App.SmartDatabse.Sqldb.ExecSQL(SqlToExec, new Java.Lang.Object[] { itm.Id });

            ItemList.Remove(itm);
            // Rebinding every row refreshes the position tags, so later clicks index the shortened
            // list correctly.
            NotifyDataSetChanged();
            Android.Widget.Toast.MakeText(CurrentContext, "Record Deleted.", Android.Widget.ToastLength.Long).Show();
        }

        /// <summary>
        /// Looks up the card's views once per inflated layout; OnBindViewHolder only fills them in.
        /// </summary>
        public class SentViewHolder : RecyclerView.ViewHolder
        {
            public TextView ScheduledTime { get; set; }
            public TextView ScheduledMessages { get; set; }
            public ImageView ImageIcons { get; set; }
            public TextView ScheduledNumbers { get; set; }
            public Button DeleteSchedule { get; set; }
            public Button ReSendNow { get; set; }

            public SentViewHolder(View convertView) : base(convertView)
            {
                ScheduledTime = convertView.FindViewById<TextView>(Resource.Id.Cardtime);
                ScheduledMessages = convertView.FindViewById<TextView>(Resource.Id.txtMessages);
                ScheduledNumbers = convertView.FindViewById<TextView>(Resource.Id.txtNumbers);
                ImageIcons = convertView.FindViewById<ImageView>(Resource.Id.PhotoImage);
                DeleteSchedule = convertView.FindViewById<Button>(Resource.Id.DeleteButton);
                ReSendNow = convertView.FindViewById<Button>(Resource.Id.CallButton);                
            }
        }
    }
}
