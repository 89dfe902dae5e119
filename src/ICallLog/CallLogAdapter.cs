/*
 * Fills a RecyclerView where each row is one group of CallParam entries, shown as a call count and
 * a preview of the latest message. Tapping the count opens a bottom sheet listing only the group's
 * calls through ViewCallLogAdapter; tapping the message card opens one listing only its messages
 * through ViewSmsLogAdapter. Each sheet adapter holds a filtered copy that shares the group's
 * CallParam objects. A delete in a sheet raises DeleteItemClick first, so RemoveLog removes the
 * same object from CallLog; the sheet adapter then drops it from its own copy. The sheet icons act
 * on App.SelectedCall's number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Smart_SMS.ListItemViews;
using static Android.Resource;

namespace Smart_SMS.ICallLog
{
    /// <summary>
    /// CallLog is the caller's list, stored without copying, so RemoveLog's changes also show in
    /// the list the caller passed in.
    /// </summary>
    public class CallLogAdapter : RecyclerView.Adapter
    {
        public Activity CurrentContext;
        /// <summary>
        /// The outer index is the row position. Each inner list is one group, and its last entry
        /// supplies the date shown.
        /// </summary>
        public List<List<CallParam>> CallLog;

        /// <summary>
        /// Both events fire with the row position before the adapter builds its own sheet, so
        /// subscribers run first.
        /// </summary>
        public event EventHandler<int> ViewItemClick;
        public event EventHandler<int> SmsItemClick;

        public CallLogAdapter() { }

        public CallLogAdapter(Activity CurrentContext, List<List<CallParam>> CallLog)
        {
            this.CurrentContext = CurrentContext;
            this.CallLog = CallLog;
        }


        public override int ItemCount => CallLog.Count;

        /// <summary>
        /// Every view is set on each bind, because holders are reused and would otherwise keep
        /// another group's visibility.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            List<CallParam> ICallParam = CallLog[position];
            var CallLogHolder = holder as CallLogAdapterHolder;

            CallLogHolder.TextDateHolder.Visibility = ViewStates.Visible;
            CallLogHolder.CardCallHolder.Visibility = ViewStates.Visible;
            // Entries with no MsgLog count as calls. For example, a group of three calls and two
            // messages shows "3 Calls".
            var CountNoTextMsg = ICallParam.Where(x => string.IsNullOrEmpty(x.MsgLog)).ToList();
            CallLogHolder.NoOfCalls.Text = string.Format("{0} Calls", CountNoTextMsg.Count);
            CallLogHolder.TextDateHolder.Text = ICallParam.LastOrDefault().Dates;

            // The message card starts hidden and the loop shows it only if a message exists. The
            // loop does not stop early, so the last message in list order is the one previewed.
            CallLogHolder.CardSmsHolder.Visibility = ViewStates.Gone;
            foreach (var z in ICallParam)
            {
                if (!string.IsNullOrEmpty(z.MsgLog))
                {
                    CallLogHolder.CardSmsHolder.Visibility = ViewStates.Visible;
                    CallLogHolder.TextSmsHolder.Text = z.MsgLog;
                    CallLogHolder.TextSmsTimeHolder.Text = z.Times;
                }
            }
        }

        /// <summary>
        /// Each holder gets OnViewItemClick and OnSmsItemClick as callbacks, which receive the
        /// clicked row's position.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CallLogAdapterLayout, parent, false);
            CallLogAdapterHolder holder = new CallLogAdapterHolder(itemView, OnViewItemClick, OnSmsItemClick);
            return holder;
        }

        /// <summary>
        /// Opens a sheet listing only the group's call entries. The sheet's delete removes an entry
        /// both from its own list and from the group.
        /// </summary>
        public void OnViewItemClick(int position)
        {
            ViewItemClick?.Invoke(this, position);
            // ToList makes a new list, so a delete inside the sheet is also passed on to CallLog
            // through RemoveLog.
            var Logger = CallLog[position].Where(x => string.IsNullOrEmpty(x.MsgLog)).ToList();

            // A new dialog and adapter are built on every tap, so the sheet always reflects the
            // group as it is at that moment.
            var dialog = new BottomSheetDialog(this.CurrentContext, Resource.Style.SheetDialog);
            dialog.SetContentView(Resource.Layout.DisplayTextMsgLayout);
            var DisplayDates = dialog.FindViewById<TextView>(Resource.Id.ListItemDate);
            // The date comes from the group, since a group with messages but no calls leaves
            // Logger empty.
            DisplayDates.Text = CallLog[position].LastOrDefault().Dates;
            var ListCount = dialog.FindViewById<TextView>(Resource.Id.ListItemCount);
            ListCount.Text = string.Format("{0} Calls", Logger.Count);
            var CloseList = dialog.FindViewById<ImageView>(Resource.Id.CloseListSmsLog);
            // In this sheet the close icon calls the contact and the delete icon opens a
            // WhatsApp chat.
            CloseList.Click += CallContact_View;
            var DeleteAll = dialog.FindViewById<ImageView>(Resource.Id.DeleteTextMsgLog);
            DeleteAll.Click += OpenWhatsApp_View;
            var ListRecycler = dialog.FindViewById<RecyclerView>(Resource.Id.DisplayTextMsgList);
            var LogAdapter = new ViewCallLogAdapter(this.CurrentContext, Logger);
            // DeleteItemClick fires before the sheet adapter removes the entry, so Index still
            // points at it here. RemoveLog then finds that same object in the group by reference.
            LogAdapter.DeleteItemClick += (sender, Index) => RemoveLog(position, LogAdapter.ICallParam[Index]);
            ListRecycler.SetAdapter(LogAdapter);
            dialog.Show();
        }
        
        /// <summary>
        /// Opens a sheet listing only the group's message entries, with the same delete path as the
        /// call sheet.
        /// </summary>
        public void OnSmsItemClick(int position)
        {
            SmsItemClick?.Invoke(this, position);
            var Logger = CallLog[position].Where(x => !string.IsNullOrEmpty(x.MsgLog)).ToList();

            var dialog = new BottomSheetDialog(this.CurrentContext, Resource.Style.SheetDialog);
            dialog.SetContentView(Resource.Layout.DisplayTextMsgLayout);
            var DisplayDates = dialog.FindViewById<TextView>(Resource.Id.ListItemDate);
            // Logger is not empty here because the card that triggers this is visible only when
            // the group holds a message. The date comes from the last message.
            DisplayDates.Text = Logger.LastOrDefault().Dates;
            var ListCount = dialog.FindViewById<TextView>(Resource.Id.ListItemCount);
            ListCount.Text = string.Format("{0} Message", Logger.Count);
            var CloseList = dialog.FindViewById<ImageView>(Resource.Id.CloseListSmsLog);
            CloseList.Click += CallContact_Sms;
            var DeleteAll = dialog.FindViewById<ImageView>(Resource.Id.DeleteTextMsgLog);
            DeleteAll.Click += OpenWhatsApp_Sms;
            var ListRecycler = dialog.FindViewById<RecyclerView>(Resource.Id.DisplayTextMsgList);
            var LogAdapter = new ViewSmsLogAdapter(this.CurrentContext, Logger);
            LogAdapter.DeleteItemClick += (sender, Index) => RemoveLog(position, LogAdapter.ICallParam[Index]);
            ListRecycler.SetAdapter(LogAdapter);
            dialog.Show();
        }

        /// <summary>
        /// Takes an entry deleted in a sheet out of its date group too, so the row's count and a
        /// reopened sheet match; an emptied group loses its row.
        /// </summary>
        void RemoveLog(int position, CallParam Log)
        {
            CallLog[position].Remove(Log);
            // A group that still has entries is rebound so its count and preview refresh. An
            // emptied group is removed, so later binds never call LastOrDefault on an empty list.
            if (CallLog[position].Count == 0)
            {
                CallLog.RemoveAt(position);
                NotifyItemRemoved(position);
            }
            else
                NotifyItemRangeChanged(position, 1);
        }

        /// <summary>
        /// ActionCall places the call to App.SelectedCall's number directly instead of opening the
        /// dialer; Android requires the call-phone permission for this. The number is read at click
        /// time.
        /// </summary>
        void CallContact_View(object sender, EventArgs e)
        {
            var intent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + App.SelectedCall.CellNumber));
            intent.SetFlags(ActivityFlags.ClearTop);
            this.CurrentContext.StartActivity(intent);
        }

        /// <summary>
        /// Puts the number, as stored and unformatted, into a WhatsApp send link and opens it with
        /// ActionView, so Android picks the app or browser that handles the link.
        /// </summary>
        void OpenWhatsApp_View(object sender, EventArgs e)
        {
            string waurl = $"https://api.whatsapp.com/send?phone={App.SelectedCall.CellNumber}";
            var intentW = new Intent(Intent.ActionView);
            intentW.SetData(Android.Net.Uri.Parse(waurl));
            this.CurrentContext.StartActivity(intentW);
        }

        /// <summary>
        /// Same steps as CallContact_View, wired to the message sheet's icon.
        /// </summary>
        void CallContact_Sms(object sender, EventArgs e)
        {
            var intent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + App.SelectedCall.CellNumber));
            intent.SetFlags(ActivityFlags.ClearTop);
            this.CurrentContext.StartActivity(intent);
        }

        /// <summary>
        /// Same steps as OpenWhatsApp_View, wired to the message sheet's icon.
        /// </summary>
        void OpenWhatsApp_Sms(object sender, EventArgs e)
        {
            string waurl = $"https://api.whatsapp.com/send?phone={App.SelectedCall.CellNumber}";
            var intentW = new Intent(Intent.ActionView);
            intentW.SetData(Android.Net.Uri.Parse(waurl));
            this.CurrentContext.StartActivity(intentW);
        }

        /// <summary>
        /// Views are looked up once per holder. Clicks pass LayoutPosition as read at click time,
        /// so a reused holder reports the row it shows now.
        /// </summary>
        public class CallLogAdapterHolder : RecyclerView.ViewHolder
        {
            public TextView TextDateHolder { get; set; }
            public Android.Support.V7.Widget.CardView CardCallHolder { get; set; }
            public TextView NoOfCalls { get; set; }
            public TextView ViewNoOfCalls { get; set; }

            public RelativeLayout CardSmsHolder { get; set; }
            public TextView TextSmsHolder { get; set; }
            public TextView TextSmsTimeHolder { get; set; }

            public CallLogAdapterHolder(View itemView, Action<int> ViewListener, Action<int> SmsListener) : base(itemView)
            {
                TextDateHolder = itemView.FindViewById<TextView>(Resource.Id.ThisDateLayout);
                CardCallHolder = itemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.CardViewCallLogHead);
                NoOfCalls = itemView.FindViewById<TextView>(Resource.Id.CallListCount);
                ViewNoOfCalls = itemView.FindViewById<TextView>(Resource.Id.ViewListClicks);
                CardSmsHolder = itemView.FindViewById<RelativeLayout>(Resource.Id.CardViewSmsLog);
                TextSmsHolder = itemView.FindViewById<TextView>(Resource.Id.AdapterTextMsg);
                TextSmsTimeHolder = itemView.FindViewById<TextView>(Resource.Id.AdapterTextMsgLog);

                // Only the count text opens the call sheet; the rest of the call card has no click
                // handler here.
                ViewNoOfCalls.Click += (sender, e) => ViewListener(base.LayoutPosition);
                CardSmsHolder.Click += (sender, e) => SmsListener(base.LayoutPosition);
            }
        }

        /// <summary>
        /// Lists one group's message entries in the sheet. ICallParam is the filtered copy built by
        /// OnSmsItemClick and holds the same CallParam objects as the group.
        /// </summary>
        public class ViewSmsLogAdapter : RecyclerView.Adapter
        {
            public List<CallParam> ICallParam;
            public Activity CurrentContext;

            public event EventHandler<int> DeleteItemClick;

            public ViewSmsLogAdapter() { }

            public ViewSmsLogAdapter(Activity CurrentContext, List<CallParam> ICallParam)
            {
                this.CurrentContext = CurrentContext;
                this.ICallParam = ICallParam;
            }

            public override int ItemCount => ICallParam.Count;

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Only the text and time are shown; no date or type is shown per message.
                CallParam log = ICallParam[position];
                var CallLogHolder = holder as ViewSmsLogAdapterHolder;

                CallLogHolder.TextSmsHolder.Text = log.MsgLog;
                CallLogHolder.TextSmsTimeHolder.Text = log.Times;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LogTextMsgLayout, parent, false);
                ViewSmsLogAdapterHolder holder = new ViewSmsLogAdapterHolder(itemView, OnDeleteItemClick);
                return holder;
            }

            /// <summary>
            /// Removes the entry from this adapter's list, which is a filtered copy; DeleteItemClick
            /// tells the owner first. No removal from storage is done here.
            /// </summary>
            public void OnDeleteItemClick(int position)
            {
                DeleteItemClick?.Invoke(this, position);

                CallParam log = ICallParam[position];
                ICallParam.Remove(log);
                NotifyItemRemoved(position);
                // Rebinds from the removed slot onward, so rows that moved up get their new
                // positions for later clicks.
                NotifyItemRangeChanged(position, ICallParam.Count);
            }

            public class ViewSmsLogAdapterHolder : RecyclerView.ViewHolder
            {
                public TextView TextSmsHolder { get; set; }
                public TextView TextSmsTimeHolder { get; set; }

                public ImageView DeleteLog { get; set; }

                public ViewSmsLogAdapterHolder(View itemView, Action<int> DeleteListener) : base(itemView)
                {
                    TextSmsHolder = itemView.FindViewById<TextView>(Resource.Id.AdapterTextMsg);
                    TextSmsTimeHolder = itemView.FindViewById<TextView>(Resource.Id.AdapterTextMsgLog);

                    DeleteLog = itemView.FindViewById<ImageView>(Resource.Id.DeleteLogSms);

                    // The delete icon reports LayoutPosition at click time, which
                    // OnDeleteItemClick uses as an index into ICallParam.
                    DeleteLog.Click += (sender, e) => DeleteListener(base.LayoutPosition);
                }
            }
        }

        /// <summary>
        /// Lists one group's call entries in the sheet, with an icon by call type and a formatted
        /// duration. Deleting works like ViewSmsLogAdapter.
        /// </summary>
        public class ViewCallLogAdapter : RecyclerView.Adapter
        {
            public List<CallParam> ICallParam;
            public Activity CurrentContext;
            public RequestOptions Req;

            public event EventHandler<int> DeleteItemClick;

            public ViewCallLogAdapter() { }

            public ViewCallLogAdapter(Activity CurrentContext, List<CallParam> ICallParam)
            {
                this.CurrentContext = CurrentContext;
                this.ICallParam = ICallParam;

                // The options skip both the memory and disk caches and key loads by the current
                // millisecond (0 to 999), so icons are decoded afresh rather than served from
                // cache.
                Req = new RequestOptions();
                Req.Apply(RequestOptions.SkipMemoryCacheOf(true));
                Req.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
                Req.Apply(RequestOptions.SignatureOf(new Com.Bumptech.Glide.Signature.ObjectKey(System.DateTime.Now.Millisecond)));
            }

            public override int ItemCount => ICallParam.Count;

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                CallParam log = ICallParam[position];
                var CallLogHolder = holder as ViewCallLogAdapterHolder;

                // Old and current labels are both accepted and rewritten to the current one. The
                // write goes to the shared CallParam, so the group's entry keeps the new label
                // too.
                if (log.CallType == "Call Recieved" || log.CallType == "Incoming Call")
                {
                    log.CallType = "Incoming Call";
                    Glide.With(CurrentContext).Load(Resource.Drawable.callrecieve).Apply(Req).Into(CallLogHolder.CallIcon);
                }
                else if (log.CallType == "Outgoing Start" || log.CallType == "Outgoing Call")
                {
                    log.CallType = "Outgoing Call";
                    Glide.With(CurrentContext).Load(Resource.Drawable.callmade).Apply(Req).Into(CallLogHolder.CallIcon);
                }
                else if (log.CallType == "Missed Call")
                {
                    Glide.With(CurrentContext).Load(Resource.Drawable.callmissed).Apply(Req).Into(CallLogHolder.CallIcon);
                }

                CallLogHolder.CallType.Text = log.CallType;
                CallLogHolder.CallTime.Text = log.Times;
                // CallDuration is whole seconds as text: "125" shows 2m 5s, and "0" or empty shows
                // 0s. Text that is not a whole number makes Convert.ToInt32 throw FormatException.
                if (!string.IsNullOrEmpty(log.CallDuration))
                {
                    if (log.CallDuration.Equals("0")) { CallLogHolder.CallDuration.Text = "0s"; }
                    else
                    {
                        var c = Convert.ToInt32(log.CallDuration);
                        CallLogHolder.CallDuration.Text = string.Format("{0}m {1}s", c / 60, c % 60);
                    }
                }
                else { CallLogHolder.CallDuration.Text = "0s"; }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LogCallMsgLayout, parent, false);
                ViewCallLogAdapterHolder holder = new ViewCallLogAdapterHolder(itemView, OnDeleteItemClick);
                return holder;
            }

            /// <summary>
            /// Raises DeleteItemClick first, so the owner can still read the entry at this
            /// position, then removes it from this list and rebinds the rest.
            /// </summary>
            public void OnDeleteItemClick(int position)
            {
                DeleteItemClick?.Invoke(this, position);

                CallParam log = ICallParam[position];
                ICallParam.Remove(log);
                NotifyItemRemoved(position);
                NotifyItemRangeChanged(position, ICallParam.Count);
            }

            public class ViewCallLogAdapterHolder : RecyclerView.ViewHolder
            {
                public ImageView CallIcon { get; set; }
                public ImageView DeleteLog { get; set; }
                public TextView CallType { get; set; }
                public TextView CallTime { get; set; }
                public TextView CallDuration { get; set; }

                /// <summary>
                /// The delete icon passes LayoutPosition at click time to OnDeleteItemClick.
                /// </summary>
                public ViewCallLogAdapterHolder(View itemView, Action<int> DeleteListener) : base(itemView)
                {
                    CallIcon = itemView.FindViewById<ImageView>(Resource.Id.LogCallType);
                    DeleteLog = itemView.FindViewById<ImageView>(Resource.Id.DeleteLogCall);
                    CallType = itemView.FindViewById<TextView>(Resource.Id.TextLogCallType);
                    CallTime = itemView.FindViewById<TextView>(Resource.Id.TextLogCallTime);
                    CallDuration = itemView.FindViewById<TextView>(Resource.Id.TextLogCallLength);

                    DeleteLog.Click += (sender, e) => DeleteListener(base.LayoutPosition);
                }
            }
        }
    }
}
