/*
 * Sends SMS in two ways. ProcessOnlineMessage sends one message through an HTTP gateway. Callers
 * set the message, number and message id, call PrepareToSendMessage to normalise the number and
 * load the registration key, and then call Push, which checks the credit balance, sends, and
 * writes the result into that CALLLOG row. SendMessagesToUser sends through the device's
 * SmsManager on a chosen SIM. It first inserts a CALLLOG row whose id travels in the sent and
 * delivered broadcasts, then writes a MESSAGELOG row and posts a notification.
 */
using Android.Content;
using Android.Telephony;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Smart_SMS.SendMessage
{
    public class ProcessOnlineMessage
    {
        public Context CurrentContext;
        public string Message;
        public string MobileNo;
        private string RegistrationKey;
        public int MessageId;
        private bool IsShowNotification;
        /// <summary>
        /// Push sets this after the balance check. It stays false until then and becomes false
        /// again when credits are short.
        /// </summary>
        public bool IsEnoughCredits = false;

        public ProcessOnlineMessage(Context CurrentContext)
        {
            this.CurrentContext = CurrentContext;
        }

        public void SetMessageId(int MessageId)
        {
            this.MessageId = MessageId;
        }

        public void SetMessage(string Message)
        {
            this.Message = Message;
        }

        public void SetMobile(string MobileNo)
        {
            this.MobileNo = MobileNo;
        }

        public void ShowNotification(bool IsShowNotification)
        {
            this.IsShowNotification = IsShowNotification;
        }

        /// <summary>
        /// Must run before Push, because it validates the inputs and sets RegistrationKey, which
        /// both gateway requests embed. Without it, the requests carry no key.
        /// </summary>
        public void PrepareToSendMessage()
        {
            if (string.IsNullOrEmpty(Message))
                throw new Exception("No Message Has Been Set.");
            if (string.IsNullOrEmpty(MobileNo))
                throw new Exception("No Mobile Number(s) Has Been Set.");
            MobileNo = App.CorrectNumber(MobileNo);
            var RegId = App.Bliss;
            RegistrationKey = RegId.getIDRaw();
        }

        /// <summary>
        /// Callers cannot await this async void method. They see the outcome only through the
        /// CALLLOG row, the optional notification and IsEnoughCredits once it finishes.
        /// </summary>
        public async void Push()
        {
            string Status = "Message Failed";
            if (MessageId == 0)
                throw new Exception("Message Id Should Be Set Before Push.");

            SmsManager IManager = SmsManager.Default;
            IList<string> IMessageParts = IManager.DivideMessage(Message);
            // The balance must be strictly greater than the part count. With a balance of 3, a
            // 3-part message takes the no-credit path and needs 4. A failed lookup returns 0, so
            // any message with at least one part then takes that path.
            var SmsBalance = await GetSmsBalanceAsync();
            if (SmsBalance > IMessageParts.Count)
            {
                IsEnoughCredits = true;
                var SmsResp = await SendSmsAsync();
                // Any response containing False counts as a failure, including the 00-False
                // fallback from SendSmsAsync.
                if (SmsResp.Contains("False"))
                    Status = "Message Failed";
                else
                    Status = "Message Sent";
                var SqldbQuery = "UPDATE CALLLOG SET CallType = '" + Status + "' WHERE ID = " + MessageId.ToString();
                App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery);
                if (IsShowNotification)
                {
                    var NotificationId = App.NotificationId;
                    new ProcessNotifications(CurrentContext, NotificationId).ShowNotification(Status, "1 Messages Has Been Sent.", NotificationId);
                }
            }
            else
            {
                if (IsShowNotification)
                {
                    var NotificationId = App.NotificationId;
                    new ProcessNotifications(CurrentContext, NotificationId).ShowNotification("No Credits", "Not Enough Credit To Send Messages.", NotificationId);
                }
                IsEnoughCredits = false;
                // The no-credit path writes the initial Message Failed status to the row
                // identified by MessageId.
                var SqldbQuery = "UPDATE CALLLOG SET CallType = '" + Status + "' WHERE ID = " + MessageId.ToString();
                App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery);
            }
        }

        private async Task<string> SendSmsAsync()
        {
            try
            {
                // The UTF-8 byte count equals the character count only for all-ASCII text. For
                // example, héllo has 5 characters and 6 bytes, so it selects type H. Pure ASCII
                // selects B.
                bool IsMessageContainsUnicode = System.Text.Encoding.UTF8.GetByteCount(Message) != Message.Length;

                string Type = IsMessageContainsUnicode ? "H" : "B";
                // The whole command string, including the number and message text, is URL-encoded
                // as a single query value.
                var EncodedPart = Java.Net.URLEncoder.Encode("ALBEZO RT.SendMessengerSMS,UserCode." + RegistrationKey + ",SenderId.ALERTS,MobileNo." + MobileNo + ",Messagetext." + Message + ",Type." + Type, "UTF-8");
                var SendSmsUrl = "http://sms-gateway.example/index.php?route=sms/sms&message=" + EncodedPart;
                using (var IWeb = new System.Net.WebClient())
                {
                    var ServerResponse = await IWeb.DownloadStringTaskAsync(SendSmsUrl);
                    // An empty response falls through to the fallback string.
                    if (!string.IsNullOrEmpty(ServerResponse)) return ServerResponse;
                }
            }
            catch (Exception Ex)
            {
                App.LogError(Ex);
            }
            // The fallback contains False, so Push records the send as failed.
            return "00-False";
        }

        private async Task<int> GetSmsBalanceAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(Message))
                    throw new Exception("No Registration Key Found.");
                var EncodedPart = Java.Net.URLEncoder.Encode("ALBEZO RT.SmsCredits,UserCode=" + RegistrationKey, "UTF-8");
                var SmsBalanceUrl = "http://sms-gateway.example/index.php?route=sms/sms&message=" + EncodedPart;
                using (var IWeb = new System.Net.WebClient())
                {
                    var ServerResponse = await IWeb.DownloadStringTaskAsync(SmsBalanceUrl);
                    // The response must be a plain integer. Non-numeric text makes Convert throw,
                    // and that exception is logged and turned into a balance of 0.
                    if (!string.IsNullOrEmpty(ServerResponse)) return Convert.ToInt32(ServerResponse);
                }
            }
            catch (Exception Ex)
            {
                App.LogError(Ex);
            }
            return Convert.ToInt32("0");
        }
    }

    public class SendMessagesToUser
    {
        /// <summary>
        /// Keeps the last id read back from CALLLOG. It persists between calls to ProcessMessage.
        /// </summary>
        private int LastInsertId;
        private Android.App.Activity CurrentContext;
        private Messages.IRequestRefresh OnRefresh;
        private Messages.IOnMessageStatusChangeListner OnMessageStatusChange;
        private string NotificationChannelId = "evroren";
        private string NotificationChannelName = "evroren.smartsms";
        private string NotificationChannelGroupKey = "evroren.smartsms.groups";

        public SendMessagesToUser(Android.App.Activity CurrentContext, Messages.IRequestRefresh OnRefresh, Messages.IOnMessageStatusChangeListner OnMessageStatusChange)
        {
            this.CurrentContext = CurrentContext;
            this.OnRefresh = OnRefresh;
            this.OnMessageStatusChange = OnMessageStatusChange;
            // The status-change callback fires once as soon as the object is built, before any
            // message is sent.
            OnMessageStatusChange.OnMessageStatusChange();
        }

        private int InputAppLogWithId(string Number, string CallType, string Log, string SimName = "")
        {
            // The date is stored as text in yyyy-MM-dd form and the time in 24-hour form, both in
            // local time.
            string TodayDate = DateTime.Now.ToString("yyyy'-'MM'-'dd");
            string CTime = DateTime.Now.ToString("HH:mm:ss");

            string SqldbQuery = "INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) VALUES(?, ?, ?, ?, ?, ?, 0)";
            App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery, new Java.Lang.Object[] { TodayDate, CTime, Number, CallType, Log, SimName });
            // Reads the new row's id as the table's highest ID right after the insert. The same
            // value is also stored in the field.
            SqldbQuery = "SELECT MAX(ID) FROM CALLLOG LIMIT 1";
            var Cursor = App.SmartDatabse.Sqldb.RawQuery(SqldbQuery, null);
            Cursor.MoveToFirst();
            if (Cursor.Count > 0)
                LastInsertId = Cursor.GetInt(0);
            Cursor.Close();
            return LastInsertId;
        }

        public void ProcessMessage(string MobileNumber, string Message, string CallTime, string CallType, int Sim, int NotificationId)
        {
            // Sim is 1-based, while SIM slot indexes start at 0. Sim 2 maps to slot 1, and any
            // other value (0, 1, 3) maps to slot 0.
            int SimSlot = 0;
            if (Sim == 2)
                SimSlot = 1;

            var SENT = "SMS_SENT";
            var DELIVERED = "SMS_DELIVERED";

            var NUMBER = "SMS_NUMBER";
            var MESSAGE = "SMS_MESSAGE";
            var SIM = "CALL_SIM";
            var RECORDS = "CALL_IDS";

            // This local shadows the field. The new CALLLOG id is passed as text under CALL_IDS in
            // both broadcasts.
            int LastInsertId = InputAppLogWithId(MobileNumber, "Message Processed", Message, App.SimName(CurrentContext, Sim));

            Android.Content.Intent SentIntent = new Android.Content.Intent(SENT);
            // SetPackage limits these action-only broadcasts to this app's own receivers.
            SentIntent.SetPackage(CurrentContext.PackageName);
            SentIntent.PutExtra(NUMBER, MobileNumber);
            SentIntent.PutExtra(MESSAGE, Message);
            // CALL_SIM carries CallType and Sim joined by an underscore, so CallType Text with Sim
            // 2 gives Text_2.
            SentIntent.PutExtra(SIM, CallType + "_" + Sim.ToString());
            SentIntent.PutExtra(RECORDS, LastInsertId.ToString());

            Android.Content.Intent DeliverIntent = new Android.Content.Intent(DELIVERED);
            DeliverIntent.SetPackage(CurrentContext.PackageName);
            DeliverIntent.PutExtra(NUMBER, MobileNumber);
            DeliverIntent.PutExtra(MESSAGE, Message);
            DeliverIntent.PutExtra(SIM, CallType + "_" + Sim.ToString());
            DeliverIntent.PutExtra(RECORDS, LastInsertId.ToString());

            Android.Telephony.SubscriptionManager SubsrcriptionManager = (Android.Telephony.SubscriptionManager)CurrentContext.GetSystemService(Context.TelephonySubscriptionService);

            // Both PendingIntents use NotificationId as request code but differ in action, so the
            // system keeps them apart. A later call with the same NotificationId and action gets
            // back the existing PendingIntent, and with flags 0 it keeps that one's original
            // extras.
            Android.App.PendingIntent SentPI = Android.App.PendingIntent.GetBroadcast(CurrentContext, NotificationId, SentIntent, 0);
            Android.App.PendingIntent DeliverPI = Android.App.PendingIntent.GetBroadcast(CurrentContext, NotificationId, DeliverIntent, 0);

            // One sent and one delivered PendingIntent are supplied for the whole multipart
            // message.
            List<Android.App.PendingIntent> SendPIList = new List<Android.App.PendingIntent>();
            SendPIList.Add(SentPI);
            IList<Android.App.PendingIntent> SentPIList = SendPIList;
            List<Android.App.PendingIntent> DeliverPIList = new List<Android.App.PendingIntent>();
            DeliverPIList.Add(DeliverPI);
            IList<Android.App.PendingIntent> DelPIList = DeliverPIList;

            // Receivers are registered on every call, before sending, so they are listening when
            // the result broadcasts arrive.
            App.RegisterReceiver(CurrentContext, new evroren.smartsms.SentReciever(), SENT);
            App.RegisterReceiver(CurrentContext, new evroren.smartsms.SentReciever(), DELIVERED);

            SmsManager SmsManager = Android.Telephony.SmsManager.Default;
            IList<string> IMessageParts = SmsManager.DivideMessage(Message);
            // If that slot has no active subscription, nothing is sent. The message is still
            // logged, and a failure notification is shown.
            Android.Telephony.SubscriptionInfo SubscriptionInfo = SubsrcriptionManager.GetActiveSubscriptionInfoForSimSlotIndex(SimSlot);
            bool IsMessageSent;
            if (SubscriptionInfo == null)
                IsMessageSent = false;
            else
            {
                Android.Telephony.SmsManager Manager = Android.Telephony.SmsManager.GetSmsManagerForSubscriptionId(SubscriptionInfo.SubscriptionId);
                Manager.SendMultipartTextMessage(MobileNumber, null, IMessageParts, SentPIList, DelPIList);
                IsMessageSent = true;
            }

            // MESSAGELOG is written whether or not the send happened, and a refresh is requested
            // only on success.
            WriteLog(MobileNumber, Message, Sim, CallType);
            ShowNotification((IsMessageSent ? "Message Sent : " : "Message Failed : ") + MobileNumber, Message, NotificationId, false);
            if (IsMessageSent)
                OnRefresh.OnRequestRefresh();
        }

        /// <summary>
        /// Type is the activity opened when the notification is tapped, MessageHistory by default.
        /// From Android O, a high-importance channel is created before notifying, and creating an
        /// existing channel again does not reset it. Earlier versions have no channels, so the
        /// builder's channel argument has no effect there.
        /// </summary>
        private void ShowNotification(string Heading, string Message, int NotificationId = 0, bool Force = false, Type Type = null)
        {
            Type ??= typeof(Messages.MessageHistory);
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                var ResultIntent = new Android.Content.Intent(CurrentContext, Type);
                // With request code 0 and no flags, every notification's tap action resolves to
                // the same PendingIntent for a given Type.
                var ResultPendingIntent = Android.App.PendingIntent.GetActivity(CurrentContext, 0, ResultIntent, 0);
                var Mchannel = new Android.App.NotificationChannel(NotificationChannelId, NotificationChannelName, Android.App.NotificationImportance.High);
                Mchannel.LockscreenVisibility = Android.App.NotificationVisibility.Public;
                Android.App.NotificationManager Manager = (Android.App.NotificationManager)CurrentContext.GetSystemService(Context.NotificationService);
                Manager.CreateNotificationChannel(Mchannel);

                var Builder = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelId);
                Android.Graphics.Bitmap LargeIcon = Android.Graphics.BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Mipmap.icon);

                var Notification = Builder.SetOngoing(false).SetSmallIcon(Resource.Drawable.logo_ol)
                        .SetLargeIcon(LargeIcon).SetContentTitle(Heading).SetContentText(Message)
                        .SetPriority((int)Android.App.NotificationImportance.High).SetContentIntent(ResultPendingIntent)
                        .SetAutoCancel(true)
                        .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle())
                        .SetGroup(NotificationChannelGroupKey).SetColor(Android.Support.V4.Content.ContextCompat.GetColor(CurrentContext, Resource.Color.colorPrimary)).Build();
                // Reusing a NotificationId replaces the earlier notification instead of adding a
                // new one.
                Manager.Notify(NotificationId, Notification);
            }
            else
            {
                var LargeIcon = Android.Graphics.BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Mipmap.icon);
                var ResultIntent = new Android.Content.Intent(CurrentContext, Type);
                var ResultPendingIntent = Android.App.PendingIntent.GetActivity(CurrentContext, 0, ResultIntent, 0);

                var Notification = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                                        .SetContentTitle(Heading).SetContentText(Message).SetSmallIcon(Resource.Drawable.logo_ol)
                                        .SetLargeIcon(LargeIcon)
                                        .SetContentIntent(ResultPendingIntent)
                                        .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(Message)).Build();

                Android.App.NotificationManager Manager = (Android.App.NotificationManager)CurrentContext.GetSystemService(Context.NotificationService);
                Manager.Notify(NotificationId, Notification);
            }
        }

        private void WriteLog(string Number, string Message, int Sim, string CallType)
        {
            string TodayDate = DateTime.Now.ToString("yyyy-MM-dd");
            string CTime = DateTime.Now.ToString("HH:mm:ss");
            string SqldbQuery = "INSERT INTO MESSAGELOG(DATESENT,TIMESENT,MSGTYPE,SENTTO,SENTBY,SENTMESSAGE) VALUES(?, ?, ?, ?, ?, ?)";
            // Sim is stored as the number the caller passed, not as the slot index derived from
            // it.
            App.SmartDatabse.Sqldb.ExecSQL(SqldbQuery, new Java.Lang.Object[] { TodayDate, CTime, CallType, Number, Sim, Message });
        }
    }
}
