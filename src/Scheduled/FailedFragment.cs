/*
 * Shows the failed scheduled messages in a list and lets the user delete one or queue it again.
 * FailedFragment reads the rows once with GetScheduledList(2), passes that same list object to
 * RecyclerFailedItemAdapter, and then chooses between the list and an empty-state icon. The
 * fragment and the adapter share the list, so any row the adapter removes is gone from the
 * fragment's list too. ListPaddingDecoration turns a fixed dip margin into pixels and adds it
 * above the first row and below the last.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Smart_SMS.HelperClass;
using static Android.Support.V7.Widget.RecyclerView;
using Resource = Smart_SMS.Resource;

namespace Smart_SMS.Scheduled
{
    public class FailedFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// This is the same instance the adapter edits in place. Its count at view creation decides
        /// the empty state in LoadData.
        /// </summary>
        private List<ScheduleItemParam> ItemList;
        private RecyclerFailedItemAdapter ItemAdapter;
        public FailedFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// The rows are read synchronously from the database while the view is built, so LoadData
        /// sees the final count before the view is returned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.ScheduledFragment, container, false);

            var RecycleView = view.FindViewById<RecyclerView>(Resource.Id.SchedulerList);
            RecycleView.SetLayoutManager(new LinearLayoutManager(Context));
            RecycleView.AddItemDecoration(new MarginItemDecoration(8));
            var IconView = view.FindViewById<ImageView>(Resource.Id.IconView);
            var IconImage = view.FindViewById<RelativeLayout>(Resource.Id.IconImage);
            var RecyclerProgress = view.FindViewById<ProgressBar>(Resource.Id.RecyclerProgress);

            // Rows are fetched once each time the view is created. LoadData runs only here, so the
            // visibility it sets reflects the count at this moment.
            ItemList = App.SmartDatabse.GetScheduledList(2);
            ItemAdapter = new RecyclerFailedItemAdapter(Activity, ItemList);
            RecycleView.SetAdapter(ItemAdapter);
            LoadData(RecycleView, IconView, IconImage, RecyclerProgress);
            return view;
        }

        /// <summary>
        /// With no rows, the list and progress bar are hidden and both the icon container and the
        /// icon are shown. Otherwise the list is shown and the icon container hidden, and the
        /// progress bar and icon keep the visibility the layout gave them.
        /// </summary>
        private void LoadData(RecyclerView LView, ImageView ImView, RelativeLayout Ic, ProgressBar PrgBar)
        {
            if (ItemList.Count == 0)
            {
                LView.Visibility = ViewStates.Gone;
                Ic.Visibility = ViewStates.Visible;
                PrgBar.Visibility = ViewStates.Gone;
                ImView.Visibility = ViewStates.Visible;
            }
            else
            {
                LView.Visibility = ViewStates.Visible;
                Ic.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Converts an 8 dip margin to pixels once, in the constructor, and applies it as a top offset
    /// on the first item and a bottom offset on the last.
    /// </summary>
    public class ListPaddingDecoration : RecyclerView.ItemDecoration
    {
        private const int PADDING_IN_DIPS = 8;
        private int Padding;

        public ListPaddingDecoration([Android.Support.Annotation.NonNullAttribute] Context context)
        {
            var Metrics = context.Resources.DisplayMetrics;
            // ApplyDimension scales by screen density. At density 2.0, 8 dip gives 16 pixels, and
            // the cast drops any fraction.
            Padding = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, PADDING_IN_DIPS, Metrics);
        }

        public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            var itemPosition = parent.GetChildAdapterPosition(view);
            // -1 is RecyclerView's NO_POSITION, returned for views with no adapter position, such
            // as ones being removed. Those views get no extra offset.
            if (itemPosition == -1)
            {
                return;
            }

            if (itemPosition == 0)
            {
                outRect.Top = Padding;
            }
            RecyclerView.Adapter adapter = parent.GetAdapter();
            // A one-item list passes both checks and gets padding above and below.
            if (adapter != null && itemPosition == adapter.ItemCount - 1)
            {
                outRect.Bottom = Padding;
            }
        }
    }

    /// <summary>
    /// Binds each ScheduleItemParam to a row with delete and resend buttons. The adapter is the
    /// click listener for both buttons and finds the row from the position stored in the button's
    /// tag.
    /// </summary>
    public class RecyclerFailedItemAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        Android.App.Activity CurrentContext;
        List<ScheduleItemParam> ItemList;

        public RecyclerFailedItemAdapter(Android.App.Activity act, List<ScheduleItemParam> items)
        {
            CurrentContext = act;
            ItemList = items;
        }

        public override int ItemCount
        {
            get { return ItemList.Count; }
        }

        /// <summary>
        /// There is only one row type, and OnCreateViewHolder ignores viewType.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var Item = ItemList[position];
            // The as-cast relies on OnCreateViewHolder always producing a
            // ScheduleFailedViewHolder.
            var ScheduleHolder = holder as ScheduleFailedViewHolder;
            ScheduleHolder.ScheduledTime.Text = DateFormat(Item.ScheduleDate) + " - " + TimeFormat(Item.ScheduleTime);
            ScheduleHolder.ScheduledMessages.Text = Item.ScheduleMessages;
            ScheduleHolder.ScheduledNumbers.Text = Item.ScheduleNumbers;
            // The tag key is the button's own id, which is also the value OnClick switches on.
            // Each case therefore reads back the position written here.
            ScheduleHolder.DeleteSchedule.SetTag(Resource.Id.DeleteSchedule, position);
            ScheduleHolder.ReSendNow.SetTag(Resource.Id.ReSendNow, position);
            ScheduleHolder.DeleteSchedule.SetOnClickListener(this);
            ScheduleHolder.ReSendNow.SetOnClickListener(this);
        }

        private string DateFormat(string Date)
        {
            // Only exact yyyy-MM-dd input with invariant digits is reformatted, and the output
            // uses the current culture's abbreviated month name. Any other text is shown
            // unchanged.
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
            // The parse uses the current culture. For example, 14:30 becomes 02:30 PM where the
            // culture's PM designator is PM. Text that cannot be parsed is shown as is.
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
                    Inflate(Resource.Layout.ScheduleFailedItem, parent, false);
            ScheduleFailedViewHolder vh = new ScheduleFailedViewHolder(itemView);
            return vh;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.DeleteSchedule:
                    // The position was captured at bind time and indexes the shared list.
                    int position = (int)v.GetTag(Resource.Id.DeleteSchedule);
                    var Item = ItemList[position];
                    DeleteScheduledMessage(Item);
                    break;

                case Resource.Id.ReSendNow:
                    position = (int)v.GetTag(Resource.Id.ReSendNow);
                    Item = ItemList[position];
                    // The row's STATUS is set to 0 by its ID, and then the scheduler receiver is
                    // broadcast the ScheduleId. The item stays in this list and on screen.
                    string SqldbQuery = "UPDATE SMSSCHEDULE SET STATUS = 0 WHERE ID = ?";
                    App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery, new Java.Lang.Object[] { Item.Id });
                    Intent Alarm_Intent = new Intent(CurrentContext, typeof(evroren.smartsms.SMSSchedulerReceiver));
                    Alarm_Intent.PutExtra("SCHEDULE_ID", Item.ScheduleId);
                    CurrentContext.SendBroadcast(Alarm_Intent);
                    Toast.MakeText(CurrentContext, "Message Has Been Processed Again.", ToastLength.Long).Show();
                    break;
            }
        }

        private void DeleteScheduledMessage(ScheduleItemParam itm)
        {
            // The row is removed from the table by ID and then from the shared list.
            // NotifyDataSetChanged rebinds every row, so the remaining buttons get tags with their
            // new positions.
            string SqldbQuery = "DELETE FROM SMSSCHEDULE WHERE ID = ?";
            App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery, new Java.Lang.Object[] { itm.Id });

            ItemList.Remove(itm);
            NotifyDataSetChanged();
            Toast.MakeText(CurrentContext, "Record Deleted.", ToastLength.Long).Show();
        }

        public class ScheduleFailedViewHolder : RecyclerView.ViewHolder
        {
            public TextView ScheduledTime { set; get; }
            public TextView ScheduledMessages { set; get; }
            public ImageView ImageIcons { set; get; }
            public TextView ScheduledNumbers { set; get; }
            public Button DeleteSchedule { set; get; }
            public Button ReSendNow { set; get; }

            public ScheduleFailedViewHolder(View convertView) : base(convertView)
            {
                ScheduledTime = convertView.FindViewById<TextView>(Resource.Id.ScheduledTime);
                ScheduledMessages = convertView.FindViewById<TextView>(Resource.Id.ScheduledMessages);
                ScheduledNumbers = convertView.FindViewById<TextView>(Resource.Id.ScheduledNumbers);
                ImageIcons = convertView.FindViewById<ImageView>(Resource.Id.ImageIcons);
                DeleteSchedule = convertView.FindViewById<Button>(Resource.Id.DeleteSchedule);
                ReSendNow = convertView.FindViewById<Button>(Resource.Id.ReSendNow);
            }
        }
    }
}
