/*
 * Lists pending scheduled messages with delete and send-now buttons, using the same row binding
 * and date and time formatting as the failed list. Rows come from a caller-owned list of
 * ScheduleItemParam that the adapter edits in place. Delete removes the database row, cancels the
 * matching alarm and drops the item. Send-now broadcasts the ScheduleId to the scheduler receiver
 * immediately and drops the item from the list, leaving the database untouched.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using static Android.Support.V7.Widget.RecyclerView;

namespace Smart_SMS.Scheduled
{
    public class RecyclerScheduledItemAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        Android.App.Activity CurrentContext;
        List<ScheduleItemParam> ItemList;
        
        public RecyclerScheduledItemAdapter(Android.App.Activity act, List<ScheduleItemParam> items)
        {
            CurrentContext = act;
            ItemList = items;
        }

        public override int ItemCount
        {
            get { return ItemList.Count; }
        }

        public override int GetItemViewType(int position)
        {
            // There is only one row type, and OnCreateViewHolder ignores viewType.
            return 1;
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var Item = ItemList[position];
            var ScheduleHolder = holder as ScheduleViewHolder;
            ScheduleHolder.ScheduledTime.Text = DateFormat(Item.ScheduleDate) + " - " + TimeFormat(Item.ScheduleTime);
            ScheduleHolder.ScheduledMessages.Text = Item.ScheduleMessages;
            ScheduleHolder.ScheduledNumbers.Text = Item.ScheduleNumbers;
            // The position is stored under the button's own id as key, and OnClick reads it back
            // with that same key.
            ScheduleHolder.DeleteSchedule.SetTag(Resource.Id.DeleteSchedule, position);
            ScheduleHolder.SendNow.SetTag(Resource.Id.SendNow, position);
            ScheduleHolder.DeleteSchedule.SetOnClickListener(this);
            ScheduleHolder.SendNow.SetOnClickListener(this);
        }

        private string DateFormat(string Date)
        {
            // Only exact yyyy-MM-dd input is reformatted, to day, abbreviated month name and year.
            // Anything else is displayed as given.
            if (System.DateTime.TryParseExact(Date, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture,
                                       System.Globalization.DateTimeStyles.None, out System.DateTime Dt))
            {
                return Dt.ToString("dd MMM yyyy");
            }
            else
                return Date;
        }

        private string TimeFormat(string Time)
        {
            // The parse uses the current culture, so 14:30 shows as 02:30 PM in a culture with a
            // PM designator. Text that cannot be parsed is shown as is.
            if (System.DateTime.TryParse(Time, out System.DateTime Dt))
            {
                return Dt.ToString("hh:mm tt");
            }
            else
                return Time;
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.ScheduledItem, parent, false);
            ScheduleViewHolder vh = new ScheduleViewHolder(itemView);
            return vh;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.DeleteSchedule:
                    int position = (int)v.GetTag(Resource.Id.DeleteSchedule);
                    var Item = ItemList[position];
                    DeleteScheduledMessage(Item);
                    break;

                // Send-now targets the same receiver that the alarm uses, keyed by ScheduleId. The
                // item is removed only from the in-memory list, and its database row and alarm are
                // left as they are.
                case Resource.Id.SendNow:
                    position = (int)v.GetTag(Resource.Id.SendNow);
                    Item = ItemList[position];
                    Intent Alarm_Intent = new Intent(CurrentContext, typeof(evroren.smartsms.SMSSchedulerReceiver));
                    Alarm_Intent.PutExtra("SCHEDULE_ID", Item.ScheduleId);
                    CurrentContext.SendBroadcast(Alarm_Intent);
                    ItemList.Remove(Item);
                    // A full rebind keeps the position tags on the remaining buttons in step with
                    // the shorter list.
                    NotifyDataSetChanged();
                    Toast.MakeText(CurrentContext, "Message Has Been Processed Again.", ToastLength.Long).Show();
                    break;
            }
        }

        private void DeleteScheduledMessage(ScheduleItemParam itm)
        {
            string SqldbQuery = "DELETE FROM SMSSCHEDULE WHERE ID = ?";
            App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery, new Java.Lang.Object[] { itm.Id });

            Intent Alarm_Intent = new Intent(CurrentContext, typeof(evroren.smartsms.SMSSchedulerReceiver));
            // Cancelling needs a PendingIntent that matches the one registered with AlarmManager:
            // the same request code (ScheduleId as an int) and the same target component. Extras
            // are not part of the match, so SCHEDULE_ID need not be set here.
            Android.App.PendingIntent Pending_Intent = Android.App.PendingIntent.GetBroadcast(CurrentContext, System.Convert.ToInt32(itm.ScheduleId), Alarm_Intent, 0);
            var Alarm_Manager = (Android.App.AlarmManager)CurrentContext.GetSystemService(Context.AlarmService);
            // If no AlarmManager is returned, only the database row and the list entry are
            // removed.
            if (Alarm_Manager != null)
                Alarm_Manager.Cancel(Pending_Intent);
            
            ItemList.Remove(itm);
            NotifyDataSetChanged();
            Toast.MakeText(CurrentContext, "Record Deleted.", ToastLength.Long).Show();
        }

        public class ScheduleViewHolder : RecyclerView.ViewHolder
        {
            public TextView ScheduledTime { set; get; }
            public TextView ScheduledMessages { set; get; }
            public ImageView ImageIcons { set; get; }
            public TextView ScheduledNumbers { set; get; }
            public Button DeleteSchedule { set; get; }
            public Button SendNow { set; get; }

            public ScheduleViewHolder(View convertView) : base(convertView)
            {
                ScheduledTime = convertView.FindViewById<TextView>(Resource.Id.ScheduledTime);
                ScheduledMessages = convertView.FindViewById<TextView>(Resource.Id.ScheduledMessages);
                ScheduledNumbers = convertView.FindViewById<TextView>(Resource.Id.ScheduledNumbers);
                ImageIcons = convertView.FindViewById<ImageView>(Resource.Id.ImageIcons);
                DeleteSchedule = convertView.FindViewById<Button>(Resource.Id.DeleteSchedule);
                SendNow = convertView.FindViewById<Button>(Resource.Id.SendNow);
            }
        }
    }
}
