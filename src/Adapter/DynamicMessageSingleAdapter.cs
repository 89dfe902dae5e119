/*
 * Shows a plain, non-interactive list of message texts in a RecyclerView, one row per item and no
 * header, using the same row layout as the editable message list. Each bind hides the row's
 * checkbox and delete controls, clips the text to three lines with an ellipsis, and shows how many
 * SMS parts the text splits into.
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

using Java.Nio;
using Java.Nio.Charset;

using Smart_SMS.HelperClass;
using static Android.Provider.Contacts;

namespace Smart_SMS.Adapter
{
    public class DynamicMessageSingleAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Adapter position equals list index, since there is no header row.
        /// </summary>
        public List<DynamicMessage> DynamicMessageList;
        public CharsetEncoder IEncoder;

        public DynamicMessageSingleAdapter()
        {

        }

        public DynamicMessageSingleAdapter(List<DynamicMessage> DynamicMessageList)
        {
            this.DynamicMessageList = DynamicMessageList;
            IEncoder = Charset.ForName("US-ASCII").NewEncoder();
        }

        public override int ItemCount => DynamicMessageList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var DynamicMessageData = DynamicMessageList?[position];

            DynamicMessageBinder BindHolder = holder as DynamicMessageBinder;

            // Both controls are hidden on every bind, so a recycled row never shows them.
            BindHolder.CheckBoxControl.Visibility = ViewStates.Gone;
            BindHolder.DeleteBoxControl.Visibility = ViewStates.Gone;

            BindHolder.MessageContent.Ellipsize = TextUtils.TruncateAt.End;
            BindHolder.MessageContent.SetMaxLines(3);

            BindHolder.MessageContent.Text = DynamicMessageData.MessageText;

            SmsManager manager = SmsManager.Default;
            // The part count comes from SmsManager.DivideMessage, so it follows SMS segment
            // limits. For example, a 160-character plain text is 1 part and a 161-character one is
            // 2.
            IList<String> encodedMsg = manager.DivideMessage(DynamicMessageData.MessageText);

            BindHolder.MsgLength.Text = string.Format("{0} Message(s)", encodedMsg.Count);

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;

            // There is a single view type, so every holder uses the message row layout.
            itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.layout_dynamic_message, parent, false);

            DynamicMessageBinder viewHoler = new DynamicMessageBinder(itemView);

            return viewHoler;
        }

        /// <summary>
        /// Holds the row's views, found once per holder. The checkbox and delete views are kept
        /// even though this adapter only hides their containers.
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
