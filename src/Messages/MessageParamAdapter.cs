/*
 * Binds MessageParam records to list rows and handles the three buttons on each row. GetView
 * reuses row views through a MessageLog holder kept in the view tag. It also tags each button with
 * its row position, so the one OnClick handler can find the record in MessageLists. Selecting a
 * row stores the text in the SETTINGS column chosen by App.MessageType, then returns the text to
 * the calling activity. Editing updates the MESSAGES table, and the info button opens a dialog
 * whose image is drawn from downloaded plan data. The dialog views are kept in fields so the
 * download and Glide callbacks can reach them after the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Icu.Text;
using Android.Opengl;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Newtonsoft.Json;
using Android.Support.V7.Widget;

namespace Smart_SMS.Messages
{
    public class MessageParamAdapter : BaseAdapter<MessageParam>, View.IOnClickListener, IRequestListener
    {
        /// <summary>
        /// Activity that inflates rows and hosts the dialogs; it also receives the selection result
        /// through SetResult and Finish.
        /// </summary>
        public Activity CurrentContext;
        /// <summary>
        /// Held by reference, not copied; positions stored in button tags index into it, so
        /// replacing it must be followed by NotifyDataSetChanged.
        /// </summary>
        public List<MessageParam> MessageLists;
        /// <summary>
        /// Overwritten by each OpenEditDialog call, so they always point at the most recently
        /// opened edit dialog.
        /// </summary>
        EditText NewMsgText;
        Button SaveNow;

        /// <summary>
        /// Set by the most recently opened details dialog; the download callback and
        /// OnResourceReady hide the progress bar and fill the image through these fields.
        /// </summary>
        public ProgressBar ImagLoadProgress;
        public RecyclerView DescRecyclerHorizontal,DescRecycler;
        public ImageView DescImage;

        /// <summary>
        /// Keeps the activity and the list as given; every later change to that list is seen by the
        /// adapter.
        /// </summary>
        public MessageParamAdapter(Activity Act, List<MessageParam> MessageList)
        {
            CurrentContext = Act;
            MessageLists = MessageList;
        }

        public override MessageParam this[int position]
        {
            get => MessageLists[position];
        }

        public override int Count
        {
            get => MessageLists.Count;
        }

        /// <summary>
        /// The position doubles as the id, so ids follow list order rather than the record.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var MessageItem = MessageLists[position];
            MessageLog messageLog;

            // A row view is inflated only when there is no recycled one; the holder built here
            // saves repeated FindViewById calls on later reuse.
            if (convertView == null)
            {
                convertView = CurrentContext.LayoutInflater.Inflate(Resource.Layout.MessagesItem, null);
                messageLog = new MessageLog
                {
                    Category = convertView.FindViewById<TextView>(Resource.Id.RMessageTitle),
                    MsgInfo = convertView.FindViewById<ImageView>(Resource.Id.MsgInfo),
                    Messages = convertView.FindViewById<TextView>(Resource.Id.RMessageText),
                    SelectButton = convertView.FindViewById<Button>(Resource.Id.SelectBtn),
                    EditButton = convertView.FindViewById<Button>(Resource.Id.EditBtn),
                    MsgLength = convertView.FindViewById<TextView>(Resource.Id.MsgLength)
                };
                convertView.Tag = messageLog;
            }
            else
                messageLog = (MessageLog)convertView.Tag;

            // Any Java exception thrown while filling the texts is logged, and the rest of the row
            // is still configured.
            try
            {
                messageLog.Category.Text = MessageItem.Cayegory;
                messageLog.Messages.Text = MessageItem.Messages;

                // DivideMessage splits the text into SMS-sized parts. For example, 200 plain GSM
                // characters exceed the 160-character single limit and give 2 parts, shown as "2
                // Message(s)".
                var sms = Android.Telephony.SmsManager.Default;
                var stringList = sms.DivideMessage(MessageItem.Messages);
                messageLog.MsgLength.Text = string.Format("{0} Message(s)", stringList.Count);
            }
            catch(Java.Lang.Exception ex)
            {
                App.LogError(ex);
            }

            // Only rows whose category is exactly "USER FEED" can be edited; this is the category
            // that MessageTemplete gives to messages the user adds.
            if (MessageItem.Cayegory == "USER FEED")
                messageLog.EditButton.Visibility = ViewStates.Visible;
            else
                messageLog.EditButton.Visibility = ViewStates.Gone;

            // The select button appears only while App.MessageType is set, that is, when this list
            // is being used to pick a message.
            if (!string.IsNullOrEmpty(App.MessageType))
                messageLog.SelectButton.Visibility = ViewStates.Visible;
            else
                messageLog.SelectButton.Visibility = ViewStates.Gone;

            // The info button is hidden only when PlanId equals "0"; any other value, including
            // null, shows it.
            if (MessageItem.PlanId != "0")
                messageLog.MsgInfo.Visibility = ViewStates.Visible;
            else
                messageLog.MsgInfo.Visibility = ViewStates.Gone;

            // Each position is stored under a key equal to the view's own id, so OnClick can read
            // it back with v.GetTag(v.Id). It must be rewritten on every call because recycled
            // views carry the tag of their previous row.
            messageLog.SelectButton.SetTag(Resource.Id.SelectBtn, position);
            messageLog.EditButton.SetTag(Resource.Id.EditBtn, position);
            messageLog.MsgInfo.SetTag(Resource.Id.MsgInfo, position);

            messageLog.SelectButton.SetOnClickListener(this);
            messageLog.EditButton.SetOnClickListener(this);
            messageLog.MsgInfo.SetOnClickListener(this);

            return convertView;
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a quoted SQL literal, e.g. It's becomes
        /// It''s. A null argument throws.
        /// </summary>
        public string Escape(string Raw)
        {
            return Raw.Replace("'", "''");
        }

        public void OnClick(View v)
        {
            int Position;
            switch (v.Id)
            {
                case Resource.Id.SelectBtn:
                    // Unboxes the position written by the last GetView for this button.
                    Position = (int)v.GetTag(v.Id);
                    App.ItemMessage = MessageLists[Position];

                    // Picks the SETTINGS column from the message type. Any other non-empty type
                    // writes nothing, but the message is still returned below.
                    if (App.MessageType == "Incoming")
                        App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET INMSG = '" + Escape(App.ItemMessage.Messages) + "'");
                    else if (App.MessageType == "Outgoing")
                        App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET OUTMSG = '" + Escape(App.ItemMessage.Messages) + "'");
                    else if (App.MessageType == "Missed")
                        App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET MISSMSG = '" + Escape(App.ItemMessage.Messages) + "'");

                    App.SelectedMessage = App.ItemMessage.Messages;

                    // The caller receives the text as the "SelectedMessage" extra with Result.Ok,
                    // and this activity then closes.
                    var intent = new Intent();
                    intent.PutExtra("SelectedMessage", App.SelectedMessage);
                    CurrentContext.SetResult(Result.Ok, intent);
                    CurrentContext.Finish();
                    break;
                case Resource.Id.EditBtn:
                    Position = (int)v.GetTag(v.Id);
                    OpenEditDialog(MessageLists[Position]);
                    break;
                case Resource.Id.MsgInfo:
                    Position = (int)v.GetTag(v.Id);
                    MessageDetails(MessageLists[Position]);
                    break;
            }
        }

        /// <summary>
        /// Shows the description dialog with an image loaded by Glide from
        /// App.MsgDetailsImagePreFix plus the record's image name. Passing this as the listener
        /// means OnResourceReady hides the progress bar and OnLoadFailed shows a toast.
        /// </summary>
        public void OldMessageDetails(MessageParam MParam)
        {
            var viewGroup = CurrentContext.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            var dialogView = LayoutInflater.From(CurrentContext).Inflate(Resource.Layout.MessageDescriptionPopup, viewGroup, false);
            var mGroupBuilder = new Android.Support.V7.App.AlertDialog.Builder(CurrentContext);
            mGroupBuilder.SetView(dialogView);

            DescImage = dialogView.FindViewById<ImageView>(Resource.Id.DescImage);
            TextView DescText = dialogView.FindViewById<TextView>(Resource.Id.Description);
            Button PositiveBtn = dialogView.FindViewById<Button>(Resource.Id.DescriptionClose);
            ImagLoadProgress = dialogView.FindViewById<ProgressBar>(Resource.Id.ImgeLoadProgress);

            var requestOptions = new RequestOptions();
            requestOptions.CenterInside();

            Glide.With(CurrentContext).Load(App.MsgDetailsImagePreFix + MParam.MessagesDetailsImage).Listener(this).Apply(requestOptions).Into(DescImage);
            
            DescText.Text = MParam.MessagesDetails;

            var alertDialog = mGroupBuilder.Create();
            alertDialog.Show();

            // The click handler captures alertDialog, so the close button dismisses this dialog
            // only.
            PositiveBtn.Click += delegate
            {
                alertDialog.Dismiss();
            };
        }

        /// <summary>
        /// Starts an asynchronous download of the plan data for MParam.PlanId and shows the dialog
        /// right away with the description text. The image is filled in later by
        /// Web_DownloadStringCompleted through the DescImage and ImagLoadProgress fields.
        /// </summary>
        public void MessageDetails(MessageParam MParam)
        {
            var viewGroup = CurrentContext.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            var dialogView = LayoutInflater.From(CurrentContext).Inflate(Resource.Layout.MessageDescriptionPopup, viewGroup, false);
            var mGroupBuilder = new Android.Support.V7.App.AlertDialog.Builder(CurrentContext);
            mGroupBuilder.SetView(dialogView);

            DescImage = dialogView.FindViewById<ImageView>(Resource.Id.DescImage);
            TextView DescText = dialogView.FindViewById<TextView>(Resource.Id.Description);
            Button PositiveBtn = dialogView.FindViewById<Button>(Resource.Id.DescriptionClose);
            ImagLoadProgress = dialogView.FindViewById<ProgressBar>(Resource.Id.ImgeLoadProgress);
            DescRecyclerHorizontal = (RecyclerView)dialogView.FindViewById(Resource.Id.DescRecyclerHorizontal);
            DescRecycler = (RecyclerView)dialogView.FindViewById(Resource.Id.DescRecycler);

            string URL = "https://www.sms-portal.example/profile/smartsms.php?Action=DownloadPlanDetails&PlanId=" + MParam.PlanId;
            using (WebClient Web = new WebClient())
            {
                // The handler is attached before the request starts, so the completion cannot be
                // missed.
                Web.DownloadStringCompleted += Web_DownloadStringCompleted;
                Web.DownloadStringAsync(new Uri(URL));
                DescText.Text = MParam.MessagesDetails;

                var alertDialog = mGroupBuilder.Create();
                alertDialog.Show();

                PositiveBtn.Click += delegate
                {
                    alertDialog.Dismiss();
                };
            }
        }

        /// <summary>
        /// Parses the response as a JSON array of SmsPlans; null JSON values are ignored. Headers
        /// come from the first entry's FieldColumn, and each entry's ValueColumn becomes one row.
        /// The result is drawn into a 700x300 bitmap that replaces DescImage's content. The
        /// progress bar is hidden on every path: on error, on an empty string, on an empty array
        /// and after drawing.
        /// </summary>
        private void Web_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                if (!string.IsNullOrEmpty(e.Result))
                {
                    var settings = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                    };
                    SmsPlans[] _list = JsonConvert.DeserializeObject<SmsPlans[]>(e.Result, settings);

                    if (_list.Length == 0)
                    {
                        ImagLoadProgress.Visibility = ViewStates.Gone;
                        return;
                    }

                    List<string> HeaderList = new List<string>();
                    // A null FieldColumn becomes "", and splitting it gives one empty header.
                    // HeaderList therefore never has a count of zero, which CreateImages divides
                    // by.
                    var ids = (_list[0].FieldColumn ?? "").Split(',');
                    foreach (string id in ids)
                        HeaderList.Add(id);

                    List<SmsList> _lists = new List<SmsList>();
                    foreach (SmsPlans pack in _list)
                    {
                        // A null ValueColumn leaves that row's Values null.
                        var values = pack.ValueColumn?.Split(',');

                        SmsList mm = new SmsList
                        {
                            Values = values
                        };
                        _lists.Add(mm);
                    }

                    // The canvas is fixed at 700x300 with a white background; anything drawn
                    // beyond these bounds is clipped.
                    Bitmap.Config conf = Bitmap.Config.Argb8888;
                    var width = 700;
                    var height = 300;
                    var bitmap = Bitmap.CreateBitmap(width, height, conf);
                    var c = new Canvas(bitmap);
                    c.DrawColor(Color.White);
                    // CreateImages draws onto the same canvas, so the bitmap shown below already
                    // holds the table.
                    c = CreateImages(c, HeaderList, _lists);
                    DescImage.SetImageBitmap(bitmap);
                }
            }
            ImagLoadProgress.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Prefills the dialog with the current text and relabels its button "Update". An empty
        /// entry shows an error and keeps the dialog open. Otherwise the row is updated by Id with
        /// bound parameters, the shared MParam object is changed in place and the list is redrawn
        /// without reloading the database.
        /// </summary>
        public void OpenEditDialog(MessageParam MParam)
        {
            var viewGroup = CurrentContext.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            var dialogView = LayoutInflater.From(CurrentContext).Inflate(Resource.Layout.NewMessagesPopup, viewGroup, false);
            var mGroupBuilder = new Android.Support.V7.App.AlertDialog.Builder(CurrentContext);
            mGroupBuilder.SetView(dialogView);

            NewMsgText = dialogView.FindViewById<EditText>(Resource.Id.EditText);
            NewMsgText.Text = MParam.Messages;
            SaveNow = dialogView.FindViewById<Button>(Resource.Id.SaveMessag);
            SaveNow.Text = "Update";

            var alertDialog = mGroupBuilder.Create();
            alertDialog.Show();


            SaveNow.Click += delegate
            {
                if (string.IsNullOrEmpty(NewMsgText.Text))
                    NewMsgText.SetError("Enter Messages, Please?", null);
                else
                {
                    NewMsgText.SetError(null, null);
                    string strQuery = "UPDATE MESSAGES SET MESSAGES = ? WHERE ID = ?";
                    App.SmartDatabse.Sqldb.ExecSQL(strQuery, new Java.Lang.Object[] { NewMsgText.Text, MParam.Id.ToString() });
                    Toast.MakeText(CurrentContext, "Message Has Been Updated.", ToastLength.Short).Show();

                    MParam.Messages = NewMsgText.Text;
                    this.NotifyDataSetChanged();
                    alertDialog.Dismiss();
                }
            };
        }

        /// <summary>
        /// Returning false lets Glide continue its normal failure handling for the target after the
        /// toast.
        /// </summary>
        public bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3)
        {
            Toast.MakeText(CurrentContext, "Image Can Not Be Loaded. Check Internet Connection.", ToastLength.Short).Show();
            return false;
        }

        /// <summary>
        /// Returning false lets Glide still place the loaded image into the target.
        /// </summary>
        public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4)
        {
            ImagLoadProgress.Visibility = ViewStates.Gone;
            return false;
        }

        /// <summary>
        /// Row view holder; it derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        public class MessageLog : Java.Lang.Object
        {
            public TextView Category, Messages;
            public Button SelectButton, EditButton;
            public ImageView MsgInfo;
            public TextView MsgLength;
        }

        /// <summary>
        /// One plan entry; both columns hold comma-separated strings.
        /// </summary>
        public class SmsPlans
        {
            [JsonProperty("field_column")]
            public string FieldColumn { get; set; }

            [JsonProperty("value_column")]
            public string ValueColumn { get; set; }
        }
        public class SmsList
        {
            public string[] Values { get; set; }
        }

        /// <summary>
        /// Draws a header band and then one line of values per row, with column width set by the
        /// number of headers. With 4 headers, right = 700/4 + 5 = 180 and moreLeft = 700/4 - 3 =
        /// 172. Header text then starts at x = 15, 187, 359 and 531 on baseline 65.
        /// </summary>
        public Canvas CreateImages(Canvas Canvas, List<string> HeaderList, List<SmsList> FooterList)
        {
            int iMargin = 700;
            Paint mPaint = new Paint(PaintFlags.AntiAlias);
            var left = 10;
            var right = (iMargin / HeaderList.Count) + 5;
            var moreLeft = (iMargin / HeaderList.Count) - 3;
            var top = 80;
            var bottom = 30;

            // Each header draws a white rectangle offset by 5 pixels, then a blue one, then white
            // bold 18-pixel text 15 pixels above top.
            foreach (string list in HeaderList)
            {
                mPaint.Color = Color.White;
                var mRequestShadowRect = new Android.Graphics.Rect(left - 5, top + 5, right + 5, bottom - 5);
                Canvas.DrawRect(mRequestShadowRect, mPaint);

                mPaint.Color = Color.Blue;
                var mRequestRect = new Android.Graphics.Rect(left, top, right, bottom);
                Canvas.DrawRect(mRequestRect, mPaint);

                Paint textPaint = new Paint(PaintFlags.AntiAlias)
                {
                    Color = Color.White,
                    TextSize = 18,
                    FakeBoldText = true
                };
                Canvas.DrawText(list, left + 5, top - 15, textPaint);

                left += moreLeft;
                right += moreLeft;
            }

            // Resets the layout for the value rows, whose first separator line sits at y = 120.
            right = (iMargin / HeaderList.Count) + 5;
            moreLeft = (iMargin / HeaderList.Count) - 3;
            top = 120;
            bottom = 70;

            // Each row draws a light gray line from x = 6 to 690 at y = top. Value i is drawn at x
            // = 20 + moreLeft * i, 15 pixels above the line. With 4 headers the first row's text
            // lands at x = 20, 192, 364 and 536 on y = 105, and each later row moves down 40
            // pixels.
            foreach (SmsList List2 in FooterList)
            {
                left = 15;
                mPaint.Color = Color.LightGray;
                Canvas.DrawLine(6, top, iMargin - 10, top, mPaint);

                Paint textPaint2 = new Paint(PaintFlags.AntiAlias)
                {
                    Color = Color.Black,
                    TextSize = 14,
                    FakeBoldText = true
                };

                int Count = 0;
                foreach (string val in List2.Values)
                {
                    Canvas.DrawText(val, left + 5 + (moreLeft * Count), top - 15, textPaint2);
                    Count++;
                }
                top += 40;
                right += moreLeft;
                bottom += 100;
            }
            return Canvas;
        }
    }
}
