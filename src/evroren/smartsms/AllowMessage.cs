/*
 * Handles the Yes and No buttons of a message-confirmation notification. On
 * "MESSAGE_CONFIRMATION_YES" it marks the CALLLOG row as granted and sends the stored text by the
 * route in the Via extra: SMS through the chosen SIM, a share intent to a chat app package, or the
 * online sender. On "MESSAGE_CONFIRMATION_NO" it marks the row as denied. Both actions then cancel
 * the confirmation notification, except on the chat-app success path, which returns early. Finally
 * it broadcasts a close of system dialogs. The SMS path writes MESSAGELOG and reports its outcome
 * through ShowNotification, which reads SETTINGS to decide whether anything is shown.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Telephony;
using Smart_SMS.CallDetector;
using Smart_SMS.SendMessage;
using Smart_SMS;
using System;
using System.Collections.Generic;

namespace evroren.smartsms
{
    public class AllowMessage : BroadcastReceiver
    {
        //-------------Variables, Initializers, Constructors ................BEGIN
        static readonly string NotificationChannelId = "evroren";
        /// <summary>
        /// Below API 26 this name is passed to the builder as its channel argument.
        /// </summary>
        static readonly string NotificationChannelName = "evroren.smartsms";
        /// <summary>
        /// Every notification posted here shares this group key, so from API 26 they collapse under
        /// the summary posted with id 100.
        /// </summary>
        static readonly string NotificationChannelGroupKey = "evroren.smartsms.groups";
        /// <summary>
        /// Set at the start of every OnReceive; the helper methods rely on it, so they only work
        /// during a broadcast.
        /// </summary>
        private Context CurrentContext;
        //-------------Variables, Initializers, Constructors ................END

        public override void OnReceive(Context context, Intent intent)
        {
            CurrentContext = context;
            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            if (intent.Action.Equals("MESSAGE_CONFIRMATION_YES"))
            {
                //Yes Clicked
                int MsgId = intent.GetIntExtra("MsgId", 0);
                // NoId identifies the confirmation notification. Follow-up alerts use NoId + 1 so
                // they get a slot of their own.
                int NoId = intent.GetIntExtra("NotificationId", 0);

                string CallType = intent.GetStringExtra("CallType");
                string Message = intent.GetStringExtra("Message");
                string Number = intent.GetStringExtra("Number");
                // Sim is 1-based; SendMessage maps 2 to slot index 1. Via selects the route: 0 is
                // SMS, 1 is the chat app, 2 is online. Any other value sends nothing but still
                // cancels the notification.
                int Sim = intent.GetIntExtra("Sim", 0);
                int Via = intent.GetIntExtra("Via", 0);
                string WhatsPackage = intent.GetStringExtra("WhatsAppPackage");

                // The row is marked granted before any send is attempted, so it keeps this status
                // even if sending fails. Only the chat-app success path overwrites it.
                UpdateDetails(MsgId, "Confirmation Granted");

                // The outcome notification for SMS uses App.NotificationId, not the confirmation's
                // NoId.
                if (Via == 0) SendMessage(Number, Message, Sim, CallType, MsgId, Smart_SMS.App.NotificationId);
                else if (Via == 1)
                {
                    //WhatsApp
                    Intent intentWhatsApp = new Intent(Intent.ActionSend);
                    intentWhatsApp.SetType("text/plain");
                    intentWhatsApp.PutExtra(Intent.ExtraText, Message);
                    intentWhatsApp.PutExtra("jid", Number.Replace("+", "") + "@s.whatsapp.net");
                    
                    // The share is launched only if the package named in the extra is installed.
                    // NewTask is needed because a receiver's context has no activity task to start
                    // into.
                    if (Smart_SMS.App.IsPackageInstalled(WhatsPackage, Android.App.Application.Context.PackageManager))
                    {
                        intentWhatsApp.SetPackage(WhatsPackage);
                        intentWhatsApp.AddFlags(ActivityFlags.NewTask);
                        CurrentContext.StartActivity(intentWhatsApp);

                        UpdateDetails(MsgId, "Via WhatsaApp");
                        // Returning here skips both cancelling the confirmation notification and
                        // the close-dialogs broadcast.
                        return;
                    }
                    else
                        ShowNotification("No WhatsApp", "Selected WhatsApp Application Is Not Installed On This Device.", (NoId + 1), true);
                }
                else if (Via == 2)
                {
                    //Online SMS
                    ProcessOnlineMessage processOnlineMessage = new ProcessOnlineMessage(CurrentContext);
                    // The online route hands number, text and message id to ProcessOnlineMessage,
                    // and Push is called last.
                    processOnlineMessage.SetMobile(Number);
                    processOnlineMessage.SetMessage(Message);
                    processOnlineMessage.PrepareToSendMessage();
                    processOnlineMessage.SetMessageId(MsgId);
                    processOnlineMessage.ShowNotification(true);
                    processOnlineMessage.Push();
                }

                // Removes the Yes/No notification once a route has been tried, or immediately when
                // Via matched none.
                notificationManager.Cancel(NoId);
            }
            else if (intent.Action.Equals("MESSAGE_CONFIRMATION_NO"))
            {
                //No Clicked
                int MsgId = intent.GetIntExtra("MsgId", 0);
                int NoId = intent.GetIntExtra("NotificationId", 0);

                UpdateDetails(MsgId, "Confirmation Denied");
                notificationManager.Cancel(NoId);
            }

            // Sent for Yes, No and any other action alike, to collapse the notification shade
            // after a button tap.
            Intent it = new Intent(Intent.ActionCloseSystemDialogs);
            CurrentContext.SendBroadcast(it);
        }

        /// <summary>
        /// Writes Status into the CallType column of the CALLLOG row with this id. The status is
        /// bound as a parameter, while the integer id is placed directly in the text. An id with no
        /// matching row changes nothing.
        /// </summary>
        public void UpdateDetails(int Id, string Status)
        {
            string Query = "UPDATE CALLLOG SET CallType = ? WHERE ID = " + Id;
            Smart_SMS.App.SmartDatabse.Sqldb.ExecSQL(Query, new Java.Lang.Object[] { Status });
        }

        /// <summary>
        /// Sends the text as SMS on the SIM selected by Sim. Sent and delivered broadcasts carrying
        /// number, text, "CallType_Sim" and the message id go to SentReciever. The method then logs
        /// the send and reports the outcome. Any exception is recorded and shown in slot
        /// NotificationId + 1.
        /// </summary>
        private void SendMessage(string Number, string Message, int Sim, string CallType, int MsgId, int NotificationId = 0)
        {
            try
            {
                // Converts the 1-based Sim to a 0-based slot index: 2 gives 1, and every other
                // value gives 0.
                int SimSlot = 0;
                if (Sim == 2)
                    SimSlot = 1;

                string SMS_SENT = "SMS_SENT";
                string SMS_DELIVERED = "SMS_DELIVERED";
                string SMS_NUMBER = "SMS_NUMBER";
                string SMS_MESSAGE = "SMS_MESSAGE";
                string CALL_SIM = "CALL_SIM";
                string CALL_IDS = "CALL_IDS";

                Intent SmsSentIntent = new Intent(SMS_SENT);
                // SetPackage makes the broadcast explicit, so only this app's receivers get it.
                SmsSentIntent.SetPackage(CurrentContext.PackageName);
                SmsSentIntent.PutExtra(SMS_NUMBER, Number);
                SmsSentIntent.PutExtra(SMS_MESSAGE, Message);
                // Call type and SIM number are joined with an underscore; for example, CallType
                // "A" with Sim 2 gives "A_2".
                SmsSentIntent.PutExtra(CALL_SIM, CallType + "_" + Sim);
                SmsSentIntent.PutExtra(CALL_IDS, MsgId.ToString());

                Intent SmsDeliveredIntent = new Intent(SMS_DELIVERED);
                SmsDeliveredIntent.SetPackage(CurrentContext.PackageName);
                SmsDeliveredIntent.PutExtra(SMS_NUMBER, Number);
                SmsDeliveredIntent.PutExtra(SMS_MESSAGE, Message);
                SmsDeliveredIntent.PutExtra(CALL_SIM, CallType + "_" + Sim);
                SmsDeliveredIntent.PutExtra(CALL_IDS, MsgId.ToString());

                SubscriptionManager SmsSubManager = (SubscriptionManager)CurrentContext.GetSystemService(Context.TelephonySubscriptionService);

                // The request code is the message's own id, so an earlier message's PendingIntents
                // (and extras) are not reused. The sent and delivered intents share it but have
                // different actions, so they stay two separate PendingIntents.
                PendingIntent sentPI = PendingIntent.GetBroadcast(CurrentContext, MsgId, SmsSentIntent, 0);
                PendingIntent deliveredPI = PendingIntent.GetBroadcast(CurrentContext, MsgId, SmsDeliveredIntent, 0);


                // Each list holds a single PendingIntent, even when the text is split into several
                // parts.
                List<PendingIntent> sIntentList = new List<PendingIntent>();
                sIntentList.Add(sentPI);
                IList<PendingIntent> sentIntent = sIntentList;

                List<PendingIntent> dIntentList = new List<PendingIntent>();
                dIntentList.Add(deliveredPI);
                IList<PendingIntent> deliveryIntent = dIntentList;

                // The receivers are registered once in the app's process.
                Smart_SMS.App.RegisterReceiver(CurrentContext, new SentReciever(), SMS_SENT);
                Smart_SMS.App.RegisterReceiver(CurrentContext, new SentReciever(), SMS_DELIVERED);

                SmsManager SMS = SmsManager.Default;
                // DivideMessage splits text longer than one SMS into parts. The multipart send
                // delivers them as one message.
                IList<string> Parts = SMS.DivideMessage(Message);

                SubscriptionInfo SimInfo = SmsSubManager.GetActiveSubscriptionInfoForSimSlotIndex(SimSlot);
                bool Sent = false;
                // If the slot has no active subscription and the hybrid setting is on, the next
                // slot is tried; for example, Sim 1 tries slot 0, then slot 1. If that also fails,
                // or hybrid is off, a forced alert that opens Settings is shown and nothing is
                // sent.
                if (SimInfo == null)
                {
                    if (IsHybridSim)
                    {
                        SimInfo = SmsSubManager.GetActiveSubscriptionInfoForSimSlotIndex(SimSlot + 1);
                        if (SimInfo == null)
                        {
                            ShowNotification("Sim Alert", (SimSlot + 1) + " : Reading Failed." + "\nWe Are Not Able To Read Your Sim Info. Please Check If You Are Able To Receieve Signals.", (NotificationId + 1), true, typeof(Smart_SMS.Settings));
                            Sent = false;
                        }
                        else
                        {
                            SmsManager.GetSmsManagerForSubscriptionId(SimInfo.SubscriptionId).SendMultipartTextMessage(Number, null, Parts, sentIntent, deliveryIntent);
                            Sent = true;
                        }
                    }
                    else
                    {
                        ShowNotification("Sim Alert", SimSlot + " : Reading Failed." + "\nMost Probably You Have Inserted Your Default Sim In Sim Slot 2 Instaed Of 1. Either Insert Your Sim In Sim Slot 1 Or Turn On 'Hybrid Sim Option' In Settings Menu.", (NotificationId + 1), true, typeof(Smart_SMS.Settings));
                        Sent = false;
                    }
                }
                else
                {
                    SmsManager.GetSmsManagerForSubscriptionId(SimInfo.SubscriptionId).SendMultipartTextMessage(Number, null, Parts, sentIntent, deliveryIntent);
                    Sent = true;
                }

                // The log row is written whether or not a send went out. Sent only changes the
                // outcome title, and that notification appears only when the NOTIFICATION setting
                // is on.
                WriteLog(Number, Message, Sim, CallType);
                ShowNotification((Sent ? "Message Processed : " : "Message Failed : ") + Number, Message, NotificationId);
            }
            catch (System.Exception Ex)
            {
                // Force is not set for this error notice, so it also depends on the NOTIFICATION
                // setting.
                Dictionary<string, string> ErrorData = new Dictionary<string, string>()
                {
                    { "AppClass", "CallReceiver"},
                    { "Function", "SendMessage"}
                };
                Smart_SMS.App.LogError(Ex, ErrorData);
                Android.Util.Log.Debug("AppClass : CallReceiver\nFunction : SendMessage", Ex.ToString());
                ShowNotification("Message Exception", "Error : " + Ex.Message, NotificationId + 1);
            }
        }

        /// <summary>
        /// Doubles every single quote, so "it's" becomes "it''s".
        /// </summary>
        private string Escape(string Raw)
        {
            return Raw.Replace("'", "''");
        }

        /// <summary>
        /// Date and time are stored as text in yyyy-MM-dd and HH:mm:ss format. All six values are
        /// bound as parameters in column order.
        /// </summary>
        private void WriteLog(string Number, string Message, int Sim, string CallType)
        {
            var SentDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            var SentTime = System.DateTime.Now.ToString("HH:mm:ss");

            string Insert =
                        "INSERT INTO MESSAGELOG(DATESENT,TIMESENT,MSGTYPE,SENTTO,SENTBY,SENTMESSAGE) VALUES(?,?,?,?,?,?)";
            Smart_SMS.App.SmartDatabse.Sqldb.ExecSQL(Insert, new Java.Lang.Object[] { SentDate, SentTime, CallType, Number, Sim, Message });            
        }


        /// <summary>
        /// Reads NOTIFICATION from the first SETTINGS row and returns true only when it is 1.
        /// </summary>
        private bool IsNotificationOnForMessage
        {
            get
            {
                Android.Database.ICursor Cr = Smart_SMS.App.SmartDatabse.Sqldb.RawQuery("SELECT NOTIFICATION FROM SETTINGS", null);
                // On an empty table MoveToFirst fails and Count is 0, so GetInt is never reached
                // and the result is false.
                Cr.MoveToFirst();
                if (Cr.Count > 0)
                {
                    if (Cr.GetInt(0) == 1)
                    {
                        Cr.Close();
                        return true;
                    }
                }
                Cr.Close();
                return false;
            }
        }

        /// <summary>
        /// Reads HYBRIDSIM from the first SETTINGS row, where 1 means on. Column 0 is read without
        /// checking Count, so at least one SETTINGS row must exist.
        /// </summary>
        private bool IsHybridSim
        {
            get
            {
                Android.Database.ICursor Cr = Smart_SMS.App.SmartDatabse.Sqldb.RawQuery("SELECT HYBRIDSIM FROM SETTINGS", null);
                Cr.MoveToFirst();
                int SimStyle = Cr.GetInt(0);
                Cr.Close();
                return (SimStyle == 1 ? true : false);
            }
        }

        /// <summary>
        /// Shows nothing when the NOTIFICATION setting is off, unless Force is true. Type chooses
        /// the activity a tap opens, with SplashActivity as the default. From API 26 it also
        /// creates the high-importance channel and posts an InboxStyle group summary besides the
        /// notification itself; below that, only the notification is posted.
        /// </summary>
        private void ShowNotification(string Heading, string Message, int NotificationId = 0, bool Force = false, System.Type Type = null)
        {
            if (!IsNotificationOnForMessage && !Force) return;

            if (Type == null)
                Type = typeof(Smart_SMS.SplashActivity);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                Intent intent = new Intent(CurrentContext, Type);
                // With request code 0 and no flags, an existing PendingIntent for the same
                // activity is reused as is.
                PendingIntent pendingIntent = PendingIntent.GetActivity(CurrentContext, 0, intent, 0);

                // Creating a channel whose id already exists does not add a duplicate, so this is
                // done on every call.
                NotificationChannel notificationChannel = new NotificationChannel(NotificationChannelId, NotificationChannelName, NotificationImportance.High);
                notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                ((NotificationManager)CurrentContext.GetSystemService(Context.NotificationService)).CreateNotificationChannel(notificationChannel);

                NotificationManagerCompat mNotifyMgr = NotificationManagerCompat.From(CurrentContext);

                Bitmap largeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.BlissNotiImg);
                var notificationBuilder = new NotificationCompat.Builder(CurrentContext, notificationChannel.Id)
                .SetContentTitle("Smart SMS")
                .SetContentText("Notifications")
                .SetSmallIcon(Resource.Drawable.BlissIconSmall)
                .SetGroupSummary(true)
                .SetGroup(NotificationChannelGroupKey)
                .SetStyle(new NotificationCompat.InboxStyle())
                .SetContentIntent(pendingIntent);

                var myNotification = new NotificationCompat.Builder(CurrentContext, notificationChannel.Id)
                .SetOngoing(false)
                .SetSmallIcon(Resource.Drawable.BlissIconSmall)
                .SetLargeIcon(largeIcon)
                .SetContentTitle(Heading)
                .SetContentText(Message)
                .SetPriority((int)NotificationImportance.High)
                .SetGroup(NotificationChannelGroupKey)
                .SetStyle(new NotificationCompat.BigTextStyle())
                .SetContentIntent(pendingIntent)
                .SetColor(Android.Support.V4.Content.ContextCompat.GetColor(CurrentContext, Resource.Color.colorPrimary));

                // Id 100 is used for the summary, so a NotificationId of 100 would post over it.
                mNotifyMgr.Notify(100, notificationBuilder.Build());
                mNotifyMgr.Notify(NotificationId, myNotification.Build());
            }
            else
            {
                Bitmap largeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.BlissNotiImg);
                Intent intent = new Intent(CurrentContext, Type);
                PendingIntent pendingIntent = PendingIntent.GetActivity(CurrentContext, 0, intent, 0);

                // Below API 26 the system does not use channels, so the name string only fills the
                // builder's argument.
                Notification notificationCompat = new NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetSmallIcon(Resource.Drawable.BlissIconSmall)
                    .SetLargeIcon(largeIcon)
                    .SetContentIntent(pendingIntent)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(Message))
                    .SetGroup(NotificationChannelGroupKey)
                    .Build();

                NotificationManager manager = (NotificationManager)CurrentContext.GetSystemService(Context.NotificationService);
                manager.Notify(NotificationId, notificationCompat);
            }
        }
    }
}
