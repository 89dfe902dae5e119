/*
 * Turns phone-call events into notifications, call-log rows and, when the settings allow, an
 * automatic reply sent after the call. Each On... handler stores the context and notification text
 * in shared fields, shows a call notification and writes a CALLLOG row. For answered calls, missed
 * calls and ended outgoing calls it also hands the number to ProcessMessage. ProcessMessage reads
 * its switches one column at a time from the SETTINGS table and checks the license, call type,
 * blackout days, allowed SIM and send-type lists, then picks a text or image template and calls
 * SendMessage. SendMessage posts an ALLOW/DECLINE notification, starts a messaging-app intent,
 * passes the text to ProcessOnlineMessage, or sends it over SmsManager on the chosen SIM. State
 * also flows through static App members such as DbInsertId, CallDuration, IsImageTypeSelected and
 * the Prev* fields, so the order of calls within and across handlers matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using Android.Util;
using BLISSAndroid;
using evroren.smartsms;
using Smart_SMS.ContactDisplay;
using Smart_SMS.Database;
using Smart_SMS.HelperClass;
using Smart_SMS.Messages;
using Smart_SMS.SendMessage;
using static evroren.smartsms.CallBroadCastReciever;
using Application = Android.App.Application;
using Exception = System.Exception;
using File = Java.IO.File;
using Notification = Android.App.Notification;
using NotificationChannel = Android.App.NotificationChannel;
using NotificationManager = Android.App.NotificationManager;
using NotificationVisibility = Android.App.NotificationVisibility;
using PendingIntent = Android.App.PendingIntent;
using PendingIntentFlags = Android.App.PendingIntentFlags;

namespace Smart_SMS.CallDetector
{
    /// <summary>
    /// Implements IProcessCalls. One instance can serve many calls, but the notification text,
    /// notification id and last insert id are static, so every instance shares them.
    /// </summary>
    public class CallReceiver : IProcessCalls
    {
        /// <summary>
        /// Assigned as the first step of every On... handler. Notifications, content-resolver
        /// queries, service stops and the delayed call-log check all read it, so those paths need a
        /// handler to have run first.
        /// </summary>
        Context CurrentContext;
        /// <summary>
        /// Channel id used on Android O and later; every notification path here creates the channel
        /// under this id before posting.
        /// </summary>
        private static readonly string NotificationChannelId = "evroren";
        /// <summary>
        /// Shown as the channel name on O and later, and passed as the channel id argument to the
        /// builders on the older branches.
        /// </summary>
        private static readonly string NotificationChannelName = "evroren.smartsms";
        /// <summary>
        /// Group key that bundles call and status notifications under the summary posted with id
        /// 100.
        /// </summary>
        private static readonly string NotificationChannelGroupKey = "evroren.smartsms.groups";
        /// <summary>
        /// Copied from App.NotificationId at the start of each handler. DisplayNotification posts
        /// under it, and the expired-license alert uses it plus one.
        /// </summary>
        static int NotificationId = 0;
        /// <summary>
        /// Text of the current call notification. Each handler rewrites it before
        /// DisplayNotification reads it, and because it is static every instance shares it.
        /// </summary>
        static string NotificationText = "";
        /// <summary>
        /// Last id read back by InputAppLogWithId. It is static and only overwritten when the
        /// MAX(ID) query returns a row, so an empty result returns the previous value.
        /// </summary>
        static int LastInsertId = 0;
        /// <summary>
        /// Keys in App's int settings that remember which template was used last, one for the text
        /// rotation and one for the image rotation, so each reply picks the next entry.
        /// </summary>
        public string LastMessageIndex = "LastMessageIndex", LastMessageIndexForImage = "LastMessageIndexForImage";
        /// <summary>
        /// Creates the shared database only when App.ConfigurePath is true; otherwise the existing
        /// App.SmartDatabse is used, and IsNotificationOnForCall creates one later if it is still
        /// null.
        /// </summary>
        public CallReceiver(Context Con)
        {
            if (App.ConfigurePath) App.SmartDatabse = new SmartDatabase(Con);
        }
        /// <summary>
        /// Handles an answered incoming call. It shows the call notification, runs ProcessMessage
        /// with the "Call Recieved" type so a reply can go out at once, then logs the event. The
        /// log row for this type is one of two whose id is kept in App.DbInsertId, which
        /// CheckIfCallHasBeenAnswered later fills with the call duration.
        /// </summary>
        public void OnIncomingCallAnswered(Context ctx, string number, DateTime start, int CallingSim, string LookUpUri = "")
        {
            CurrentContext = ctx;
            // start.ToString() formats with the current culture, so the date layout in the
            // notification follows the device locale.
            NotificationText = "An Incoming Call From " + CorrectNumber(number) + " On " + start.ToString() + " Has Been Answered.";

            // Taken before DisplayNotification so the call notification is posted under the app's
            // current id.
            NotificationId = App.NotificationId;
            DisplayNotification("Alert");
            // The same corrected number goes to ProcessMessage and to the log, so later lookups by
            // number in MESSAGELOG and the exception list compare equal strings.
            ProcessMessage(CorrectNumber(number), start, "Call Recieved", CallingSim);
            InputAppLog(CorrectNumber(number), "Call Recieved", NotificationText, CallingSim);
            App.ProcessLog(NotificationText);
        }
        /// <summary>
        /// Handles the end of an incoming call. The event is always logged as "Call Declined".
        /// CheckIfCallHasBeenAnswered then waits for the system call log and stores the duration on
        /// the row saved when the call was answered. No reply is sent from here, because that check
        /// only sends when the newest log row is an outgoing call.
        /// </summary>
        public void OnIncomingCallEnded(Context ctx, string number, DateTime start, DateTime end, int CallingSim, string LookUpUri = "")
        {
            CurrentContext = ctx;
            NotificationText = "An Incoming Call From " + CorrectNumber(number) + " On " + start.ToString() + " Has Ended " + end.ToString();

            NotificationId = App.NotificationId;
            DisplayNotification("Alert");
            InputAppLog(CorrectNumber(number), "Call Declined", NotificationText, CallingSim);
            // The check is not awaited: this handler logs the event and returns while the check
            // still waits its five seconds.
            CheckIfCallHasBeenAnswered(number, start, CallingSim);
            App.ProcessLog(NotificationText);
        }
        /// <summary>
        /// Handles a ringing incoming call: it shows a notification and writes a log row, and never
        /// sends a reply.
        /// </summary>
        public void OnIncomingCallReceived(Context ctx, string number, DateTime start, int CallingSim, string LookUpUri = "")
        {
            CurrentContext = ctx;
            NotificationText = "An Incoming Call From " + CorrectNumber(number) + " On " + start.ToString();

            NotificationId = App.NotificationId;
            DisplayNotification("Alert");
            InputAppLog(CorrectNumber(number), "Call Incoming", NotificationText, CallingSim);
            App.ProcessLog(NotificationText);
        }
        /// <summary>
        /// Handles a missed call: the missed-call reply goes through ProcessMessage before the
        /// event is logged.
        /// </summary>
        public void OnMissedCall(Context ctx, string number, DateTime start, int CallingSim, string LookUpUri = "")
        {
            CurrentContext = ctx;
            NotificationText = "A Missed Call From " + CorrectNumber(number) + " On " + start.ToString();

            NotificationId = App.NotificationId;
            DisplayNotification("Alert");
            ProcessMessage(CorrectNumber(number), start, "Missed Call", CallingSim);
            InputAppLog(CorrectNumber(number), "Missed Call", NotificationText, CallingSim);
            App.ProcessLog(NotificationText);
        }

        /// <summary>
        /// Handles the end of an outgoing call; the notification text carries the start time passed
        /// in.
        /// </summary>
        public void OnOutgoingCallEnded(Context ctx, string number, DateTime start, DateTime end, int CallingSim, string LookUpUri = "")
        {
            CurrentContext = ctx;
            NotificationText = "Outgoing Call To " + CorrectNumber(number) + " Ended At " + start.ToString();

            NotificationId = App.NotificationId;
            DisplayNotification("Alert");
            // With ProcessOnlyIfCallAnswered set, the reply waits for the call-log check, which
            // only sends when the logged duration is not "0". Otherwise the reply goes out at
            // once, whether or not the call was picked up.
            if (App.SmartDatabse.ProcessOnlyIfCallAnswered) CheckIfCallHasBeenAnswered(number, start, CallingSim); else ProcessMessage(CorrectNumber(number), start, "Outgoing End", CallingSim);

            InputAppLog(CorrectNumber(number), "Outgoing End", NotificationText, CallingSim);
            App.ProcessLog(NotificationText);
        }

        /// <summary>
        /// Waits five seconds, then reads the newest call-log row. If that row belongs to
        /// CallingNumber and has a non-zero duration, the duration goes into App.CallDuration, and
        /// for an outgoing call the outgoing-end reply is sent. Because the method is async void,
        /// callers return before it runs and cannot observe its exceptions.
        /// </summary>
        public async void CheckIfCallHasBeenAnswered(string CallingNumber, DateTime CallStartTime, int CallingSim)
        {
            // The delay gives the system time to write the call-log row for the call that just
            // ended; reading sooner could return the row of the previous call.
            await Task.Delay(5000);
            Bundle QueryBundle = new Bundle();
            // Sort column, limit and direction go into a Bundle of query arguments, so the
            // provider returns a single row: the most recent call.
            QueryBundle.PutStringArray(ContentResolver.QueryArgSortColumns, new string[] { CallLog.Calls.Date });
            QueryBundle.PutInt(ContentResolver.QueryArgLimit, 1);
            QueryBundle.PutInt(ContentResolver.QueryArgSortDirection, ContentResolver.QuerySortDirectionDescending);
            ICursor Cursor = CurrentContext.ContentResolver.Query(CallLog.Calls.ContentUri, null, QueryBundle, null);
            Cursor.MoveToFirst();
            // Both sides are normalized the same way (spaces removed, then App.CorrectNumber), so
            // a spaced number like "+1 555 0100" compares equal to the log's form.
            CallingNumber = CallingNumber.Replace(" ", "");
            CallingNumber = App.CorrectNumber(CallingNumber);
            if (Cursor?.Count > 0)
            {
                int RequiredNumber = Cursor.GetColumnIndex("number");
                int Durations = Cursor.GetColumnIndex("duration");
                string DialedNumber = App.CorrectNumber(Cursor.GetString(RequiredNumber));
                string CallDuration = Cursor.GetString(Durations);
                if (DialedNumber.Equals(CallingNumber))
                {
                    // Duration is compared as text, and a call that never connected is logged with
                    // "0" seconds. Example: an outgoing call answered for 45 seconds gives "45",
                    // which is kept and triggers the reply; an unanswered one gives "0" and
                    // nothing is sent.
                    if (!CallDuration.Equals("0"))
                    {
                        App.CallDuration = CallDuration;
                        // Only outgoing rows send from here; for incoming calls this method only
                        // records the duration.
                        if (Cursor.GetInt(Cursor.GetColumnIndex(CallLog.Calls.Type)) == CallLog.Calls.OutgoingType) ProcessMessage(CorrectNumber(CallingNumber), CallStartTime, "Outgoing End", CallingSim);
                    }
                }
            }
            Cursor.Close();
            // App.DbInsertId holds the row written at answer or dial time. That row gets the saved
            // duration, then both shared values are reset to -1 and "0" so the next call starts
            // clean. When the number did not match, the row gets whatever App.CallDuration held.
            if (App.DbInsertId != -1)
            {
                using (ContentValues Con = new ContentValues())
                {
                    Con.Put("CALLDURATION", App.CallDuration);
                    // The row is picked by ID with a bound argument; the id is formatted as text
                    // for the where clause.
                    App.SmartDatabse.Sqldb.Update("CALLLOG", Con, "ID = ?", new string[] { App.DbInsertId.ToString() });
                    App.DbInsertId = -1;
                    App.CallDuration = "0";
                }
            }
        }

        /// <summary>
        /// Handles the start of an outgoing call. Its log row id is kept in App.DbInsertId so the
        /// duration can be written when the call ends.
        /// </summary>
        public void OnOutgoingCallStarted(Context ctx, string number, DateTime start, int CallingSim, string LookUpUri = "")
        {
            CurrentContext = ctx;
            NotificationText = "Outgoing Call To " + CorrectNumber(number) + " Started At " + start.ToString();

            NotificationId = App.NotificationId;
            DisplayNotification("Alert");
            InputAppLog(CorrectNumber(number), "Outgoing Start", NotificationText, CallingSim);
            App.ProcessLog(NotificationText);
        }
        /// <summary>
        /// Thin wrapper so the handlers can call App.CorrectNumber without the prefix.
        /// </summary>
        public string CorrectNumber(string Phone)
        {
            return App.CorrectNumber(Phone);
        }
        /// <summary>
        /// Writes a CALLLOG row unless it exactly repeats the previous call of this method. The
        /// previous values live in the App.Prev* fields, so only back-to-back duplicates are
        /// dropped, e.g. the same missed call reported twice for one number and SIM. A different
        /// event in between lets the same one be stored again.
        /// </summary>
        private void InputAppLog(string Number, string CallType, string Log, int CallingSim, string SimName = "", string LookUpUri = "")
        {
            if (Number == App.PrevNumber && CallType == App.PrevCallType && CallingSim == App.PrevCallingSim && SimName == App.PrevSimName && LookUpUri == App.PrevLookUpUri) return;
            App.PrevNumber = Number;
            App.PrevCallType = CallType;
            App.PrevCallingSim = CallingSim;
            App.PrevSimName = SimName;
            App.PrevLookUpUri = LookUpUri;
            // Date and time come from the local clock at logging time, not from the call's start
            // time.
            string DateStamp = DateTime.Now.ToString("yyyy-MM-dd");
            string TimeStamp = DateTime.Now.ToString("HH:mm:ss");
            using (ContentValues Content = new ContentValues())
            {
                Content.Put("DATES", DateStamp);
                Content.Put("TIME", TimeStamp);
                Content.Put("CELLNUMBER", Number);
                Content.Put("CALLTYPE", CallType);
                // Escape doubles single quotes, and ContentValues binds values as parameters, so
                // the stored text keeps the doubled quotes: it's is stored as it''s.
                Content.Put("LOG", Escape(Log));
                Content.Put("SENTBY", SimName);
                Content.Put("BYSIM", CallingSim);
                Content.Put("LOOKUP", LookUpUri);
                // Start rows store the duration known at this moment; CheckIfCallHasBeenAnswered
                // writes the final value later.
                Content.Put("CALLDURATION", App.CallDuration);
                Content.Put("FLAG", 0);
                // Only "Call Recieved" and "Outgoing Start" rows keep their id.
                // InsertWithOnConflict with Ignore returns -1 when the row is skipped, which makes
                // the later duration update skip as well.
                if (CallType.Equals("Call Recieved") || CallType.Equals("Outgoing Start")) App.DbInsertId = App.SmartDatabse.Sqldb.InsertWithOnConflict("CALLLOG", null, Content, Android.Database.Sqlite.Conflict.Ignore);
                else App.SmartDatabse.Sqldb.InsertWithOnConflict("CALLLOG", null, Content, Android.Database.Sqlite.Conflict.Ignore);
            }
        }
        /// <summary>
        /// Inserts a CALLLOG row for a message event and returns its id, read back as the largest
        /// ID right after the insert. It returns -1 when anything throws. The id links the
        /// confirmation notification, the online sender and the SMS intents back to this row.
        /// </summary>
        private int InputAppLogWithId(string Number, string CallType, string Log, string SimName = "")
        {
            try
            {
                string DateStamp = DateTime.Now.ToString("yyyy-MM-dd");
                string TimeStamp = DateTime.Now.ToString("HH:mm:ss");
                string Query = "INSERT INTO CALLLOG(DATES,TIME,CELLNUMBER,CALLTYPE,LOG,SENTBY,FLAG) VALUES(?, ?, ?, ?, ?, ?, 0)";
                // Values are bound as parameters; a null number or SIM name is stored as an empty
                // string.
                App.SmartDatabse.Sqldb.ExecSQL(Query, new Java.Lang.Object[] { DateStamp, TimeStamp, Number ?? "", CallType, Log, SimName ?? "" });
                Query = "SELECT MAX(ID) FROM CALLLOG LIMIT 1";
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery(Query, null);
                Cursor.MoveToFirst();
                // With no row, LastInsertId keeps its earlier value and that value is returned.
                if (Cursor.Count > 0)
                    LastInsertId = Cursor.GetInt(0);
                Cursor.Close();
                return LastInsertId;
            }
            catch (Exception Ex)
            {
                App.LogError(Ex);
            }
            return -1;
        }
        /// <summary>
        /// Reads the SMARTSERVICE column of the first SETTINGS row; 1 means on. Like the other
        /// settings properties below, every access runs a new query, so changes made elsewhere are
        /// seen immediately.
        /// </summary>
        private bool IsSmartServiceStrted
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT SMARTSERVICE FROM SETTINGS", null);
                Cursor.MoveToFirst();
                bool Status = Cursor.GetInt(0) == 1;
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// IGNORECHECK = 1 makes ProcessMessage skip license validation.
        /// </summary>
        private bool ShouldLicenseCheckIgnore
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT IGNORECHECK FROM SETTINGS", null);
                Cursor.MoveToFirst();
                bool Status = Cursor.GetInt(0) == 1;
                Cursor.Close();
                return Status;
            }
        }
        // Check if Message service is Started from Settings DB
        private bool IsSmartMessageStrted
        {
            // MESSAGESERVICE = 1 lets ProcessMessage past the message-service gate; any other
            // value leads to the forced reminder notification.
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT MESSAGESERVICE FROM SETTINGS", null);
                Cursor.MoveToFirst();
                bool Status = Cursor.GetInt(0) == 1;
                Cursor.Close();
                return Status;
            }
        }
        // Check if Message Notification is On
        private bool IsNotificationOnForMessage
        {
            // Returns false when SETTINGS has no row as well as when NOTIFICATION is not 1.
            // ShowNotification still posts when Force is true.
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT NOTIFICATION FROM SETTINGS", null);
                Cursor.MoveToFirst();
                if (Cursor.Count > 0)
                {
                    if (Cursor.GetInt(0) == 1)
                    {
                        Cursor.Close();
                        return true;
                    }
                }
                Cursor.Close();
                return false;
            }
        }
        /// <summary>
        /// Gate on CALLNOTIFICATION for DisplayNotification. DisplayNotification is the first
        /// database access in every handler, so the database is created here from CurrentContext
        /// when it is still null.
        /// </summary>
        private bool IsNotificationOnForCall
        {
            get
            {
                if (App.SmartDatabse == null)
                    App.SmartDatabse = new SmartDatabase(CurrentContext);
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT CALLNOTIFICATION FROM SETTINGS", null);
                Cursor.MoveToFirst();
                if (Cursor.Count > 0)
                {
                    if (Cursor.GetInt(0) == 1)
                    {
                        Cursor.Close();
                        return true;
                    }
                }
                Cursor.Close();
                return false;
            }
        }
        /// <summary>
        /// SIMTYPE is passed to SendMessage as its Sim argument. SendMessage maps 2 to slot index 1
        /// and any other value to slot index 0.
        /// </summary>
        private int GetSimType
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT SIMTYPE FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// When HYBRIDSIM = 1 and no subscription is found in the chosen slot, SendMessage tries
        /// the next slot.
        /// </summary>
        private bool IsHybridSim
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT HYBRIDSIM FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status == 1;
            }
        }
        /// <summary>
        /// REPEATMODE sets the daily limit in ProcessMessage. With SendType 1, value 2 sends every
        /// time and any other value sends once per number per day. With SendTypes 2 to 4, value 1
        /// means once per day and any other value sends every time.
        /// </summary>
        private int GetRepeatMode
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT REPEATMODE FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// PRWHP = 1 picks the first of the two messaging-app package names used in SendMessage and
        /// the confirmation intents; any other value picks the second.
        /// </summary>
        private int WhatsAppCode
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT PRWHP FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status;
            }
        }
        // Check If Missed Call Message Is ON
        private bool IsMissedCallMessageOn
        {
            // Gate for missed-call replies; only the value 1 counts as on.
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT MISSEDCALL FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status == 1;
            }
        }
        // Check If Recieved Call Message is ON
        private bool IsRecievedCallMessageOn
        {
            // Gate for replies to answered incoming calls; only the value 1 counts as on.
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT INCOMINGCALL FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status == 1;
            }
        }
        // Check If Weblink is Allowed to be sent
        private bool IsWeblinkAllowed
        {
            // When WEBLINK = 1, ProfileUrl is appended to text replies between newlines.
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT WEBLINK FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status == 1;
            }
        }
        /// <summary>
        /// Gate for replies after outgoing calls; ProcessMessage returns silently when it is off.
        /// </summary>
        private bool IsOutgoingCallMessageOn
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT OUTGOINGCALL FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status == 1;
            }
        }
        /// <summary>
        /// DYNAMICMSG 0 means one fixed template per call type and 1 selects the rotating text
        /// list. Any other value falls through to the image list in GetDefaultMessage.
        /// </summary>
        private bool IsSingleMessageTypeSelected
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT DYNAMICMSG FROM SETTINGS", null);
                Cursor.MoveToFirst();
                bool Status = Cursor.GetInt(0) == 0;
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// True only for DYNAMICMSG = 1. It is checked only after IsSingleMessageTypeSelected is
        /// false, so the two never both hold.
        /// </summary>
        private bool IsDynamicMessageTypeSelected
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT DYNAMICMSG FROM SETTINGS", null);
                Cursor.MoveToFirst();
                bool Status = Cursor.GetInt(0) == 1;
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// Returns the reply for a call type, where Type is a SETTINGS column name (INMSG, OUTMSG
        /// or MISSMSG). Single mode reads that column. Dynamic mode rotates through DYNAMIC rows
        /// and wraps the text in header and footer. Image mode rotates through IMAGES rows and
        /// returns a file path. An empty string means nothing is configured.
        /// </summary>
        private string GetDefaultMessage(string Type)
        {
            // Reset first so that only the image branch can leave it true. ProcessMessage and
            // SendMessage read this shared flag to tell whether Message is text or a file path.
            App.IsImageTypeSelected = false;
            ICursor Cursor;
            string Message;
            if (IsSingleMessageTypeSelected)
            {
                // Type is placed into the SQL as a column name; ProcessMessage only passes the
                // three fixed column names.
                Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT " + Type + " FROM SETTINGS", null);
                Cursor.MoveToFirst();
                Message = Cursor.GetString(0);
            }
            else
            {
                if (IsDynamicMessageTypeSelected)
                {
                    // TYPES 1, 2 and 3 hold the received, outgoing and missed templates; any Type
                    // other than OUTMSG or MISSMSG uses 1.
                    string Query = "SELECT * FROM DYNAMIC WHERE TYPES = 1";
                    if (Type == "OUTMSG") Query = "SELECT * FROM DYNAMIC WHERE TYPES = 2";
                    else if (Type == "MISSMSG") Query = "SELECT * FROM DYNAMIC WHERE TYPES = 3";
                    Cursor = App.SmartDatabse.Sqldb.RawQuery(Query, null);
                    Cursor.MoveToFirst();
                    List<DynamicMessage> DynamicMessages = new List<DynamicMessage>();
                    if (Cursor.Count > 0)
                    {
                        while (!Cursor.IsAfterLast)
                        {
                            DynamicMessage DynModel = new DynamicMessage
                            {
                                Id = Cursor.GetInt(Cursor.GetColumnIndex("ID")),
                                DbId = Cursor.GetInt(Cursor.GetColumnIndex("DBID")),
                                MessageText = Cursor.GetString(Cursor.GetColumnIndex("MESSAGE")),
                                Types = Cursor.GetInt(Cursor.GetColumnIndex("TYPES")),
                                Flag = Cursor.GetInt(Cursor.GetColumnIndex("FLAG"))
                            };
                            DynamicMessages.Add(DynModel);
                            Cursor.MoveToNext();
                        }
                        // Rotation: the stored index is advanced by one and wrapped. Example: with
                        // three messages and a stored index of 2, next is 3, which is not below
                        // the count, so 0 is used and saved, and the following reply uses 1. A
                        // list that shrank below the stored index also wraps to 0.
                        int LastMessageIndex = App.GetIntSettings(this.LastMessageIndex);
                        int NextMessageIndex = LastMessageIndex + 1;
                        if (NextMessageIndex >= DynamicMessages.Count) NextMessageIndex = 0;
                        if (DynamicMessages.Count > 0)
                        {
                            Message = DynamicMessages[NextMessageIndex].MessageText;
                            App.SaveSettings(this.LastMessageIndex, NextMessageIndex);
                        }
                        else Message = "";
                        if (!String.IsNullOrEmpty(Message))
                        {
                            // Element 3 of GetHeaderFooter equal to "1" turns wrapping on;
                            // elements 1 and 2 are the header and footer. Example: header "Hi",
                            // message "Thanks" and footer "Bye" give "Hi\nThanks\nBye". An empty
                            // header or footer adds no newline.
                            string[] HeaderFooter = App.SmartDatabse.GetHeaderFooter();
                            if (HeaderFooter[3].Equals("1"))
                            {
                                string Header = HeaderFooter[1];
                                if (!String.IsNullOrEmpty(Header)) Message = Header + "\n" + Message;
                                string Footer = HeaderFooter[2];
                                if (!String.IsNullOrEmpty(Footer)) Message = Message + "\n" + Footer;
                            }
                        }
                    }
                    else Message = "";
                }
                else
                {
                    // Image mode: TYPEID 100, 101 and 102 hold images for received, outgoing and
                    // missed calls. The result is a file path rather than text.
                    string Query = "SELECT * FROM IMAGES WHERE TYPEID = 100";
                    if (Type == "OUTMSG") Query = "SELECT * FROM IMAGES WHERE TYPEID = 101";
                    else if (Type == "MISSMSG") Query = "SELECT * FROM IMAGES WHERE TYPEID = 102";
                    Cursor = App.SmartDatabse.Sqldb.RawQuery(Query, null);
                    Cursor.MoveToFirst();
                    List<ImageClass> ImageData = new List<ImageClass>();
                    while (!Cursor.IsAfterLast)
                    {
                        ImageClass BItem = new ImageClass
                        {
                            Id = Cursor.GetInt(Cursor.GetColumnIndex("ID")),
                            FileId = Cursor.GetInt(Cursor.GetColumnIndex("FILEID")),
                            FileName = Cursor.GetString(Cursor.GetColumnIndex("FILENAME")),
                            FilePath = Cursor.GetString(Cursor.GetColumnIndex("FILEPATH")),
                            ImageCaption = Cursor.GetString(Cursor.GetColumnIndex("IMAGECAPTION")),
                            TypeId = Cursor.GetInt(Cursor.GetColumnIndex("TYPEID")),
                            Flag = Cursor.GetInt(Cursor.GetColumnIndex("FLAG")),
                            IsChecked = false
                        };
                        ImageData.Add(BItem);
                        Cursor.MoveToNext();
                    }
                    // Same wrap-around rotation as the text list but under its own key, so text
                    // and image positions move independently.
                    int LastMessageIndex = App.GetIntSettings(this.LastMessageIndexForImage);
                    int NextMessageIndex = LastMessageIndex + 1;
                    if (NextMessageIndex >= ImageData.Count) NextMessageIndex = 0;
                    if (ImageData.Count > 0)
                    {
                        Message = ImageData[NextMessageIndex]?.FilePath;
                        App.SaveSettings(this.LastMessageIndexForImage, NextMessageIndex);
                        // Marks the result as an image and keeps its caption on App, where
                        // SendMessage and AskConfirmationForImage read both.
                        App.IsImageTypeSelected = true;
                        App.SelectedImageCaption = ImageData[NextMessageIndex]?.ImageCaption;
                    }
                    else Message = "";
                }
            }
            // One close covers the cursor opened by whichever branch ran.
            Cursor.Close();
            return Message;
        }
        /// <summary>
        /// SENDTYPE decides who receives replies in ProcessMessage: 1 everyone, 2 only numbers in
        /// the exception list, 3 everyone except those numbers, 4 everyone not found in the phone
        /// book. Other values send nothing.
        /// </summary>
        private int GetSendType
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT SENDTYPE FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// WEBLINKURL, appended to text replies when IsWeblinkAllowed is true.
        /// </summary>
        private string ProfileUrl
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT WEBLINKURL FROM SETTINGS", null);
                Cursor.MoveToFirst();
                string Status = Cursor.GetString(0);
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// PRSIM 1 or 2 limits replies to calls on that SIM; any other value turns the SIM filter
        /// off.
        /// </summary>
        private int SimToProcess
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT PRSIM FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// Loads every blackout row and matches today's date as a dd/MM/yyyy string, so stored
        /// dates must use exactly that form, with leading zeros on day and month.
        /// </summary>
        private bool IsBlackOutDay
        {
            get
            {
                List<BlackOut> data = App.SmartDatabse.GetBlackOut;
                string CurrentDate = DateTime.Now.ToString("dd'/'MM'/'yyyy");
                List<BlackOut> items = data.Where(x => x.Date == CurrentDate).ToList();
                return items.Count > 0;
            }
        }
        /// <summary>
        /// IFASK = 1 makes SendMessage post a confirmation notification instead of sending.
        /// </summary>
        private bool AskBeforeSending
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT IFASK FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status == 1;
            }
        }
        /// <summary>
        /// SENTVIA 1 sends through the messaging app and 2 through ProcessOnlineMessage; 0 and any
        /// other value use SMS.
        /// </summary>
        private int SendVia
        {
            get
            {
                ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT SENTVIA FROM SETTINGS", null);
                Cursor.MoveToFirst();
                int Status = Cursor.GetInt(0);
                Cursor.Close();
                return Status;
            }
        }
        /// <summary>
        /// True when MESSAGELOG already has a row for this exact number string with today's
        /// yyyy-MM-dd date, the format WriteLog stores. Any message type counts, so a missed-call
        /// reply blocks a later outgoing reply to the same number that day. In this class only the
        /// SMS path of SendMessage calls WriteLog.
        /// </summary>
        private bool IsMessageProcessdAlreadyToday(string MobileNumber)
        {
            string CurrentDate = DateTime.Now.ToString("yyyy'-'MM'-'dd");
            ICursor Cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT * FROM MESSAGELOG WHERE SENTTO = ? AND DATESENT = ? ORDER BY ID", new string[] { MobileNumber, CurrentDate });
            Cursor.MoveToFirst();
            var Status = Cursor.Count > 0;
            Cursor.Close();
            return Status;
        }
        /// <summary>
        /// Maps a call type to the contact preference flag it is compared with: 1 for incoming or
        /// missed, 2 for outgoing, 3 for anything else. ProcessMessage also accepts a contact whose
        /// flag is Both.
        /// </summary>
        private int GetFlag(string CallType)
        {
            int flag = 3;
            if (CallType == "Missed Call" || CallType == "Call Recieved") flag = 1;
            else if (CallType == "Outgoing Start" || CallType == "Outgoing End") flag = 2;
            return flag;
        }
        /// <summary>
        /// Looks the number up through ContactsContract.PhoneLookup; any matching row means the
        /// caller is in the phone book. Empty or null input and a null cursor both give false.
        /// </summary>
        private bool CheckIfContactExist(string MobileNo)
        {
            bool Exist = false;
            if (!String.IsNullOrEmpty(MobileNo))
            {
                ContentResolver cr = CurrentContext.ContentResolver;
                Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, Android.Net.Uri.Encode(MobileNo));
                string[] projection = new string[] { "contact_id", "number", "label" };
                ICursor cursor = cr.Query(uri, projection, null, null, null);
                if (cursor != null)
                {
                    if (cursor.MoveToFirst()) Exist = true;
                }
                cursor?.Close();
            }
            return Exist;
        }
        /// <summary>
        /// True only when exactly one subscription is active; a null list, no subscriptions or two
        /// subscriptions all give false.
        /// </summary>
        public bool IsSingleSim(Context CurrentContext)
        {
            SubscriptionManager subscriptionManager = (SubscriptionManager)CurrentContext.GetSystemService(Context.TelephonySubscriptionService);
            var localList = subscriptionManager.ActiveSubscriptionInfoList;
            if (localList?.Count == 1) return true; else return false;
        }
        /// <summary>
        /// Appends the cursor's current row to App.SimDumpFilePath as "name = value" lines followed
        /// by a dashed separator, creating the folder and file when missing. It only runs when
        /// App.SimDumpDirectoryPath is set. GetSimSlotFromCallLog uses it to record which columns a
        /// device's call log offers.
        /// </summary>
        public void DumpCursor(ICursor Cur)
        {
            if (!String.IsNullOrEmpty(App.SimDumpDirectoryPath))
            {
                string DumpText = "";
                string[] Headers = Cur.GetColumnNames();
                foreach (var Header in Headers)
                {
                    DumpText += Header + " = " + Cur.GetString(Cur.GetColumnIndex(Header)) + "\n";
                }
                DumpText += "-----------------------------------------------------\n";
                if (!Directory.Exists(App.SimDumpDirectoryPath)) Directory.CreateDirectory(App.SimDumpDirectoryPath);
                if (!System.IO.File.Exists(App.SimDumpFilePath)) System.IO.File.Create(App.SimDumpFilePath).Dispose();
                System.IO.File.AppendAllText(App.SimDumpFilePath, DumpText);
            }
        }
        /// <summary>
        /// Reads the lookup_uri column of the cursor's current row.
        /// </summary>
        public string GetLookUpUri(ICursor Cur)
        {
            return Cur.GetString(Cur.GetColumnIndex("lookup_uri"));
        }
        /// <summary>
        /// Probes call-log column names used by different devices, in order, and returns the first
        /// value that is not 0, not -1 and not above 2. It returns -1 when no column qualifies. A
        /// subscription_id value is only considered when it has one digit. Example: sub_id holding
        /// 5 is skipped, and a later slot column holding 1 returns 1.
        /// </summary>
        public int SimIdCoumn(ICursor Cur)
        {
            string[] Columns = { "sim", "sim_id", "simid", "sub_id", "subscription_id", "slot", "simId", "simSlot", "slot_id", "simnum", "slotId", "slotIdx" };
            foreach (string Column in Columns)
            {
                int SimId = Cur.GetColumnIndex(Column);
                if (Column == "subscription_id")
                {
                    if (SimId >= 0)
                    {
                        var Value = Cur.GetInt(SimId);
                        if (Value.ToString().Length == 1)
                        {
                            if (Value == 0 || Value > 2 || Value == -1)
                            {
                                continue;
                            }
                            else return Value;
                        }
                    }
                }
                else
                {
                    if (SimId >= 0)
                    {
                        var Value = Cur.GetInt(SimId);
                        if (Value == 0 || Value > 2 || Value == -1)
                        {
                            continue;
                        }
                        else return Value;
                    }
                }

            }
            return -1;
        }
        /// <summary>
        /// Removes spaces only; dashes and other separators are kept.
        /// </summary>
        public string RemoveSpaceFromString(string Text)
        {
            return Text.Replace(" ", "");
        }
        /// <summary>
        /// Returns 1 on a single-SIM device. Otherwise it reads the newest call-log row. When that
        /// row's normalized number equals CallingNumber, it dumps the row and returns the probed
        /// SIM value, which may be -1. A mismatch or an empty log leaves the default of 1.
        /// </summary>
        public int GetSimSlotFromCallLog(Context context, string CallingNumber)
        {
            if (IsSingleSim(context)) return 1;
            int Sim = 1;
            ICursor Cur = context.ContentResolver.Query(CallLog.Calls.ContentUri, null, null, null, "date DESC");
            // CallingNumber only loses spaces here. ProcessMessage already passes a corrected
            // number, and the log's number goes through App.CorrectNumber, so the two forms match.
            CallingNumber = RemoveSpaceFromString(CallingNumber);
            Cur?.MoveToFirst();
            if (Cur?.Count > 0)
            {
                string NewNumber = App.CorrectNumber(Cur.GetString(Cur.GetColumnIndex("number")));
                if (NewNumber == CallingNumber)
                {
                    DumpCursor(Cur);
                    Sim = SimIdCoumn(Cur);
                }
            }
            Cur.Close();
            return Sim;
        }
        /// <summary>
        /// Decides whether to reply after a call and with what. The gates run in a fixed order:
        /// service on, license valid, number not empty, message service on, call type enabled with
        /// a template, not a blackout day, allowed SIM, and finally the send-type rules with the
        /// daily repeat limit. Each refusal posts a notification and returns; the actual sending
        /// happens in SendMessage.
        /// </summary>
        private void ProcessMessage(string MobileNumber, DateTime CallTime, string CallType, int SimId)
        {
            string Message = "";
            // Captured once so every alert raised by this run goes out under the same id and
            // replaces the previous one in the tray.
            int PrevNotificationId = App.NotificationId;
            // With the service off nothing happens, not even the license check.
            if (!IsSmartServiceStrted) return;
            // Unless IGNORECHECK is set, the license is validated on every reply attempt.
            if (!ShouldLicenseCheckIgnore)
            {
                BlissRegistrationMobile LicenseObject = App.Bliss;
                string UniqueProductKey = App.IsSmartCombo ? "SCOMB" : "BLSMS";
                string MacId = App.MachineId;
                // The machine id is read lazily from the AndroidId secure setting and cached on
                // App for later calls.
                if (String.IsNullOrEmpty(MacId))
                {
                    App.MachineId = Android.Provider.Settings.System.GetString(CurrentContext.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    App.AndroidId = App.MachineId;
                    MacId = App.AndroidId;
                }
                string AppLicenseValue = LicenseObject.validateRegistration("BLISS Smart SMS", UniqueProductKey, App.AppLicenseFileDirectory, MacId, "");
                // A response containing NoStringsAttach.False turns the whole service off. The
                // parameters are logged, a forced alert opens SplashActivity, PersistService is
                // stopped, and SMARTSERVICE is set to 0 so later calls stop at the first gate.
                if (AppLicenseValue.Contains(NoStringsAttach.False))
                {
                    App.ProcessLog("Service Is Being Turned Off.\nLicense Check Response : " + AppLicenseValue + "\nParameteres Passed : [0]App - BLISS Smart SMS\n[1]UniqueProductKey - " + UniqueProductKey + "\n[2]File Path - " + App.AppLicenseFileDirectory + "\n[3]MachineId - " + MacId);
                    ShowNotification(CallTime.ToString("dd MMMM yyyy"), "", "Your Subscription(s) Has Been Expired. Please Buy/Renew Your Subscription To Continue.", NotificationId + 1, true, typeof(SplashActivity));
                    CurrentContext.StopService(new Intent(CurrentContext, typeof(PersistService)));
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SMARTSERVICE = 0");
                    return;
                }
            }

            // An empty number gets no reply, but only after the license check has run.
            if (String.IsNullOrEmpty(MobileNumber)) return;
            // If the service is on but the message service is off, a forced reminder is posted. It
            // links to Settings, or to Security with App.SecurityCalls set to Open when security
            // is enabled.
            if (!IsSmartMessageStrted && IsSmartServiceStrted)
            {
                Type RedirectTo = null;
                if (!App.SmartDatabse.IsSecurityOn) RedirectTo = typeof(Settings); else
                {
                    App.SecurityCalls = App.SecurityProtocall.Open;
                    RedirectTo = typeof(Security);
                }
                ShowNotification("Alert", "", "Smart Service Is Running But You Have Turned Off Message Service. Turn It On?", PrevNotificationId, true, RedirectTo);
            }
            else if (IsSmartMessageStrted && IsSmartServiceStrted)
            {
                // Read once here; the branches below use these copies.
                int SendType = GetSendType;
                int RepeatMode = GetRepeatMode;
                int SimType = GetSimType;
                // Each call type needs its switch on and a non-empty template. A missing template
                // produces a forced alert that opens AddMessages.
                if (CallType == "Call Recieved")
                {
                    if (!IsRecievedCallMessageOn) return;
                    Message = GetDefaultMessage("INMSG");
                    if (String.IsNullOrEmpty(Message))
                    {
                        ShowNotification("Alert", "", "Configure Message For Recieved Call First.", PrevNotificationId, true, typeof(AddMessages));
                        return;
                    }
                }
                else if (CallType == "Call Missed" || CallType == "Missed Call")
                {
                    // Both spellings of the missed type are accepted; the handlers in this class
                    // pass "Missed Call".
                    if (!IsMissedCallMessageOn) return;
                    Message = GetDefaultMessage("MISSMSG");
                    if (String.IsNullOrEmpty(Message))
                    {
                        ShowNotification("Alert", "", "Configure Message For Missed Call First.", PrevNotificationId, true, typeof(AddMessages));
                        return;
                    }
                }
                else if (CallType == "Outgoing End")
                {
                    // Reached from OnOutgoingCallEnded directly or from the delayed call-log
                    // check.
                    if (!IsOutgoingCallMessageOn) return;
                    Message = GetDefaultMessage("OUTMSG");
                    if (String.IsNullOrEmpty(Message))
                    {
                        ShowNotification("Alert", "", "Configure Message For Outgoing Call First.", PrevNotificationId, true, typeof(AddMessages));
                        return;
                    }
                }
                else
                {
                    // Any other type, such as "Call Declined" or "Outgoing Start", ends here with
                    // an alert.
                    ShowNotification("Alert", "", CallType + " : Not Able To Determine Call Type.", PrevNotificationId, true, typeof(SplashActivity));
                    return;
                }
                // Blackout days stop every reply after the template has been chosen, so the
                // rotation index has already moved on.
                if (IsBlackOutDay)
                {
                    ShowNotification("Black Out Day", "", "No Messages Will Be Processed Today As You Have Marked It As A Vacation Day.", PrevNotificationId, true, typeof(Activities.BlackOutDays));
                    return;
                }
                // With PRSIM 1 or 2, the slot read from the call log replaces the SimId passed in.
                // Example: with PRSIM 2, a call on slot 1 gives the "not allowed" alert, and a -1
                // result gives the device-not-supported alert.
                int SimSelected = SimToProcess;
                if (SimSelected == 1 || SimSelected == 2)
                {
                    SimId = GetSimSlotFromCallLog(CurrentContext, MobileNumber);
                    if (SimSelected != SimId)
                    {
                        Type RedirectTo = null;
                        if (!App.SmartDatabse.IsSecurityOn) RedirectTo = typeof(Settings); else
                        {
                            App.SecurityCalls = App.SecurityProtocall.Open;
                            RedirectTo = typeof(Security);
                        }
                        if (SimId == -1) ShowNotification("Alert", "", "Sorry! This Option Is Not Yet Available For Your Device. Please Select 'Both Sim' As Default In 'Multiple Sim Settings'.", PrevNotificationId, true, RedirectTo);
                        else ShowNotification("Alert", "", "This Sim Is Not Allowed To Process Messages.", PrevNotificationId, true, RedirectTo);
                        return;
                    }
                }

                // The web link is only added to text. An image reply's Message is a file path and
                // stays unchanged. Example: "Thanks" becomes "Thanks\n" + url + "\n".
                if (!String.IsNullOrEmpty(Message))
                {
                    if (!App.IsImageTypeSelected) Message += IsWeblinkAllowed ? "\n" + ProfileUrl + "\n" : "";
                }
                // SendType 1, everyone: REPEATMODE 2 always sends, and any other value sends once
                // per number per day.
                if (SendType == 1)
                {
                    if (RepeatMode == 2)
                    {
                        SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                        return;
                    }

                    if (!IsMessageProcessdAlreadyToday(MobileNumber))
                    {
                        SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                        return;
                    }


                    ShowNotification("Alert", "", "Message Has Already Been Sent On " + MobileNumber + ". Turn On Repeat Mode To Send Messages Every Time.", PrevNotificationId);
                    return;
                }
                // Exception list for this send type; only types 2 and 3 use it.
                List<ContactItemParam> Contacts = App.SmartDatabse.GetExceptionData(SendType);
                if (SendType == 2)
                {
                    if (Contacts.Count > 0)
                    {
                        // Numbers are compared as exact strings, so stored numbers must be in the
                        // same corrected form as MobileNumber.
                        ContactItemParam Item = Contacts.Where(x => x.Phone == MobileNumber).ToList().FirstOrDefault();
                        if (Item != null)
                        {
                            if (Item.Phone == MobileNumber)
                            {
                                // With REPEATMODE 1 and a matching flag, the daily limit applies.
                                // The contact's custom message wins over the template and gets the
                                // web link here, since the template already has it.
                                if (RepeatMode == 1 && (Item.CallTypeFlag == GetFlag(CallType) || Item.CallTypeFlag == (int)App.Preference.CallType.Both))
                                {
                                    if (!IsMessageProcessdAlreadyToday(MobileNumber))
                                    {
                                        string rsltmsg = Item.CustomMessage;
                                        if (!String.IsNullOrEmpty(rsltmsg))
                                        {
                                            rsltmsg += IsWeblinkAllowed ? "\n" + ProfileUrl + "\n" : "";
                                            SendMessage(MobileNumber, rsltmsg, SimType, CallType, PrevNotificationId);
                                            return;
                                        }
                                        else if (!String.IsNullOrEmpty(Message))
                                        {
                                            SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                                            return;
                                        }
                                        ShowNotification("Alert", "", "Configure Message For " + CallType + " First.", PrevNotificationId, true);
                                        return;
                                    }
                                    ShowNotification("Alert", "", "Message Has Already Been Sent On " + MobileNumber + ". Turn On Repeat Mode To Send Messages Every Time.", PrevNotificationId);
                                    return;
                                }
                                // With any other repeat mode the reply is sent every time, using
                                // the custom message first and the template second.
                                if (Item.CallTypeFlag == GetFlag(CallType) || Item.CallTypeFlag == (int)App.Preference.CallType.Both)
                                {
                                    string rsltmsg = Item.CustomMessage;
                                    if (!String.IsNullOrEmpty(rsltmsg))
                                    {
                                        rsltmsg += IsWeblinkAllowed ? "\n" + ProfileUrl + "\n" : "";
                                        SendMessage(MobileNumber, rsltmsg, SimType, CallType, PrevNotificationId);
                                        return;
                                    }
                                    if (!String.IsNullOrEmpty(Message))
                                    {
                                        SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                                        return;
                                    }
                                    ShowNotification("Alert", "", "Configure Message For " + CallType + " First.", PrevNotificationId, true);
                                    return;
                                }
                                // The number is listed, but its flag is set for a different call
                                // type.
                                ShowNotification("Alert", "", MobileNumber + " : Preferences For This Number Is Not Set.", PrevNotificationId);
                                return;
                            }
                            ShowNotification("Alert", "", MobileNumber + " Is Not Configured To Send Messages.", PrevNotificationId);
                            return;

                        }
                        // The caller is not on the allow list.
                        ShowNotification("Alert", "", "Only Selected Callers Will Recieve Messages.", PrevNotificationId);
                        return;
                    }
                    // An empty allow list means no one receives a reply; this alert is forced.
                    ShowNotification("Alert", "", "You Have Not Configured Any Mobile Number Yet. Message Will Not Be Sent.", PrevNotificationId, true);
                    return;
                }

                // SendType 3, block list: a listed number is refused, and everyone else is sent
                // the template, once a day when REPEATMODE is 1.
                if (SendType == 3)
                {
                    if (Contacts.Count > 0)
                    {
                        ContactItemParam Item = Contacts.Where(x => x.Phone == MobileNumber).ToList().FirstOrDefault();
                        if (Item != null)
                        {
                            ShowNotification("Alert", "", MobileNumber + " Is Configured As Not To Send Messages.", PrevNotificationId);
                            return;
                        }

                        if (RepeatMode == 1)
                        {
                            if (!IsMessageProcessdAlreadyToday(MobileNumber))
                            {
                                SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                                return;
                            }
                            ShowNotification("Alert", "", "Message Has Already Been Sent On " + MobileNumber + ". Turn On Repeat Mode To Send Messages Every Time.", PrevNotificationId);
                            return;
                        }
                        SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                        return;
                    }
                    // An empty block list lets everyone through under the same daily rule.
                    if (RepeatMode == 1)
                    {
                        if (!IsMessageProcessdAlreadyToday(MobileNumber))
                        {
                            SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                        }
                        else ShowNotification("Alert", "", "Message Has Already Been Sent On " + MobileNumber + ". Turn On Repeat Mode To Send Messages Every Time.", PrevNotificationId);
                        return;
                    }
                    SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                    return;
                }
                // SendType 4: callers found in the phone book are refused, and everyone else
                // follows the daily rule. Any SendType value not handled above falls past these
                // blocks and returns without sending or alerting.
                if (SendType == 4)
                {
                    bool ContactExist = CheckIfContactExist(MobileNumber);
                    if (ContactExist)
                    {
                        ShowNotification("Alert", "", MobileNumber + " Is In Your Phone Book & Configured To Not Send Messages On Your Phone Book.", PrevNotificationId);
                        return;
                    }
                    if (RepeatMode == 1)
                    {
                        if (!IsMessageProcessdAlreadyToday(MobileNumber))
                        {
                            SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                        }
                        else ShowNotification("Alert", "", "Message Has Already Been Sent On " + MobileNumber + ". Turn On Repeat Mode To Send Messages Every Time.", PrevNotificationId);
                        return;
                    }
                    SendMessage(MobileNumber, Message, SimType, CallType, PrevNotificationId);
                    return;
                }
            }
        }
        /// <summary>
        /// Posts the notification for a call event using the shared NotificationText and
        /// NotificationId. It is skipped when CALLNOTIFICATION is off unless Force is true. On O
        /// and later it also re-posts a group summary with fixed id 100, so call and status alerts
        /// stack under one header. Older versions get a single ungrouped notification.
        /// </summary>
        private void DisplayNotification(string Type = "Smart SMS", bool Force = false)
        {
            if (!IsNotificationOnForCall)
            {
                if (!Force)
                    return;
            }
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.O)
            {
                Intent resultIntent = new Intent(CurrentContext, typeof(SplashActivity));
                // Request code 0 and no flags, so every call notification reuses one PendingIntent
                // that opens SplashActivity.
                PendingIntent resultPendingIntent = PendingIntent.GetActivity(CurrentContext, 0, resultIntent, 0);
                // Creating a channel that already exists does not change its importance. Whichever
                // of DisplayNotification (Default) or ShowNotification (High) runs first on a
                // device therefore fixes the importance for this id.
                NotificationChannel channel = new NotificationChannel(NotificationChannelId, NotificationChannelName, Android.App.NotificationImportance.Default)
                {
                    LockscreenVisibility = NotificationVisibility.Private
                };
                (CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager).CreateNotificationChannel(channel);
                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(CurrentContext);

                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                Android.Support.V4.App.NotificationCompat.Builder summaryBuilder = new Android.Support.V4.App.NotificationCompat
                    .Builder(CurrentContext, channel.Id)
                    .SetContentTitle("Smart SMS")
                    .SetContentText("Notifications")
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetGroupSummary(true)
                    .SetGroup(NotificationChannelGroupKey)
                    .SetStyle(new NotificationCompat.InboxStyle())
                    .SetContentIntent(resultPendingIntent);

                Android.Support.V4.App.NotificationCompat.Builder notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, channel.Id)
                    .SetOngoing(false)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetLargeIcon(LargeIcon)
                    .SetContentTitle(Type)
                    .SetContentText(NotificationText)
                    .SetPriority(3)
                    .SetGroup(NotificationChannelGroupKey)
                    .SetStyle(new NotificationCompat.BigTextStyle())
                    .SetContentIntent(resultPendingIntent).SetColor(ContextCompat.GetColor(CurrentContext, Resource.Color.colorPrimary));

                // The summary is posted first and the child second, both under the same group key.
                notificationManager.Notify(100, summaryBuilder.Build());
                notificationManager.Notify(NotificationId, notificationBuilder.Build());
            }
            else
            {
                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                var pendingIntent = PendingIntent.GetActivity(CurrentContext, 0, new Intent(CurrentContext, typeof(SplashActivity)), 0);
                Notification notification = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                    .SetContentTitle(Type)
                    .SetContentText(NotificationText)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetLargeIcon(LargeIcon)
                    .SetContentIntent(pendingIntent)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(NotificationText))
                    .Build();
                NotificationManager notificationManager = CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
                notificationManager.Notify(NotificationId, notification);
            }
        }
        // Heads Up Notification
        private void ShowNotification(string Heading, string Desc, string Message, int NotificationId = 0, bool Force = false, Type Type = null)
        {
            // Posts status and alert notifications. They are dropped when message notifications
            // are off, unless Force is true. Type is the activity opened on tap and defaults to
            // SplashActivity. Otherwise it builds the same summary-plus-child pair as
            // DisplayNotification, on a High importance channel with public lock-screen
            // visibility.
            if (!IsNotificationOnForMessage && !Force) return;
            if (Type == null) Type = typeof(SplashActivity);
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.O)
            {
                Intent resultIntent = new Intent(CurrentContext, Type);
                PendingIntent resultPendingIntent = PendingIntent.GetActivity(CurrentContext, 0, resultIntent, 0);
                NotificationChannel channel = new NotificationChannel(NotificationChannelId, NotificationChannelName, Android.App.NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public
                };
                (CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager).CreateNotificationChannel(channel);
                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(CurrentContext);

                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                Android.Support.V4.App.NotificationCompat.Builder summaryBuilder = new Android.Support.V4.App.NotificationCompat
                    .Builder(CurrentContext, channel.Id)
                    .SetContentTitle("Smart SMS")
                    .SetContentText("Notifications")
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetGroupSummary(true)
                    .SetGroup(NotificationChannelGroupKey)
                    .SetStyle(new NotificationCompat.InboxStyle())
                    .SetContentIntent(resultPendingIntent);

                Android.Support.V4.App.NotificationCompat.Builder notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, channel.Id)
                    .SetOngoing(false)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetLargeIcon(LargeIcon)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetPriority(4)
                    .SetGroup(NotificationChannelGroupKey)
                    .SetStyle(new NotificationCompat.BigTextStyle())
                    .SetContentIntent(resultPendingIntent).SetColor(ContextCompat.GetColor(CurrentContext, Resource.Color.colorPrimary));

                notificationManager.Notify(100, summaryBuilder.Build());
                notificationManager.Notify(NotificationId, notificationBuilder.Build());
            }
            else
            {
                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                // Before O the notification still carries the group key, unlike the older branch
                // of DisplayNotification.
                var pendingIntent = PendingIntent.GetActivity(CurrentContext, 0, new Intent(CurrentContext, Type), 0);
                Notification notification = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetLargeIcon(LargeIcon)
                    .SetContentIntent(pendingIntent)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(Message))
                    .SetGroup(NotificationChannelGroupKey)
                    .Build();
                NotificationManager notificationManager = CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
                notificationManager.Notify(NotificationId, notification);
            }
        }
        /// <summary>
        /// Delivers a reply in one of four ways: a confirmation notification when IFASK is on, the
        /// messaging app when SENTVIA is 1, ProcessOnlineMessage when it is 2, and SMS on the
        /// chosen SIM otherwise. Sim is the SIMTYPE setting value. Any exception is logged with
        /// class and function tags and reported through an unforced alert.
        /// </summary>
        private void SendMessage(string Number, string Message, int Sim, string CallType, int NotificationId = 0)
        {
            try
            {
                // When asking first, images can only be confirmed for the messaging app; for SMS
                // and online a forced alert is shown instead. Text gets a CALLLOG row marked
                // "Confirmation Asked", whose id travels with the ALLOW, DECLINE and delete
                // intents.
                if (AskBeforeSending)
                {
                    int Via = SendVia;
                    string ViaString = "Sms";
                    if (Via == 1) ViaString = "WhatsApp";
                    else if (Via == 2) ViaString = "Online";
                    if (App.IsImageTypeSelected)
                    {
                        if (Via == 0 || Via == 2)
                        {
                            ShowNotification("Sim Alert", "", "Sending Image Is Not Allowed Via Mobile Message. Please Select 'Sending Option' As 'WhatsApp' To Process These Messages.", NotificationId + 1, true, typeof(AddMessages));
                            return;
                        }
                        string MessageHeading = "Send this Image To " + Number + "?";
                        AskConfirmationForImage("Confirm Action", MessageHeading, Message, Number, NotificationId);
                    }
                    else
                    {
                        string MessageHeading = "Smart SMS is asking confirmation to send this message to " + Number + " via " + ViaString + ".\n\n" + Message;
                        int DbId = InputAppLogWithId(Number, "Confirmation Asked", Message, App.SimName(CurrentContext, Sim));
                        AskConfirmation("Confirm Action", MessageHeading, Message, Number, DbId, Sim, CallType, Via, NotificationId);
                    }
                    return;
                }
                // For direct sending the option is read again rather than reused from the ask
                // branch.
                int SendOption = SendVia;
                // The messaging-app path needs WhatsappAccessibilityService enabled; otherwise a
                // forced alert opens AddMessages.
                if (SendOption == 1)
                {
                    if (App.IsAccessibilityOn(Java.Lang.Class.FromType(typeof(WhatsappAccessibilityService))))
                    {
                        // Drops the first character whatever it is, so "+15550100" becomes
                        // "15550100"; the result forms the jid extra below.
                        Number = Number.Remove(0, 1);
                        Intent Wintent = new Intent(Intent.ActionSend);
                        // The AppendText string resource is added after a blank line, to text
                        // replies only.
                        string Appended = CurrentContext.Resources.GetString(Resource.String.AppendText);
                        string WhatsAppPackage;
                        if (App.IsImageTypeSelected)
                        {
                            File file = new File(Message);
                            string Caption = App.SelectedImageCaption;
                            // Images are shared as image/jpeg through a FilesProvider URI, with
                            // the saved caption as the text extra. A missing file produces a
                            // forced alert and nothing is sent.
                            if (file.Exists())
                            {
                                Wintent.SetType("image/jpeg");
                                Wintent.PutExtra(Intent.ExtraStream, FilesProvider.GetPhotoUri(CurrentContext, file));
                                Wintent.PutExtra(Intent.ExtraText, Caption);
                            }
                            else
                            {
                                ShowNotification("Image Not Found", "", "This Image Is Not Found On Your Device.", NotificationId + 1, true);
                                return;
                            }

                        }
                        else
                        {
                            Wintent.SetType("text/plain");
                            Message = Message + "\n\n" + Appended;
                            Wintent.PutExtra(Intent.ExtraText, Message);
                        }
                        Wintent.PutExtra("jid", Number + "@s.whatsapp.net");
                        if (WhatsAppCode == 1) WhatsAppPackage = "com.whatsapp";
                        else WhatsAppPackage = "com.whatsapp.w4b";
                        // The intent targets the chosen package only when it is installed; NewTask
                        // lets the activity start from a context that is not an activity.
                        if (App.IsPackageInstalled(WhatsAppPackage, Application.Context.PackageManager))
                        {
                            Wintent.SetPackage(WhatsAppPackage);
                            Wintent.AddFlags(ActivityFlags.NewTask);
                            CurrentContext.StartActivity(Wintent);
                        }
                        else ShowNotification("No WhatsApp", "", "Selected WhatsApp Application Is Not Installed On This Device.", NotificationId + 1, true);
                    }
                    else
                    {
                        ShowNotification("Accessibility Service", "", "Accessibility Service Is Not 'ON'. Click Here To Turn It 'ON'.", NotificationId + 1, true, typeof(AddMessages));
                    }
                    return;
                }
                // Online path: the CALLLOG row is written first so its id is attached to the
                // message before Push.
                if (SendOption == 2)
                {
                    int DbId = InputAppLogWithId(Number, "Message Processed", Message, "Online");
                    ProcessOnlineMessage OM = new ProcessOnlineMessage(CurrentContext);
                    OM.SetMobile(Number);
                    OM.SetMessage(Message);
                    OM.PrepareToSendMessage();
                    OM.SetMessageId(DbId);
                    OM.ShowNotification(true);
                    OM.Push();
                    return;
                }
                // Images are never sent as SMS.
                if (App.IsImageTypeSelected)
                {
                    ShowNotification("Sim Alert", "", "Sending Image Is Not Allowed Via Mobile Message. Please Select 'Sending Option' As WhatsApp To Process These Messages.", NotificationId + 1, true, typeof(AddMessages));
                    return;
                }
                // SIMTYPE 2 selects slot index 1; 1 and any other value select slot index 0.
                int SimType = 0;
                if (Sim == 2) SimType = 1;
                // Action names and extra keys read by SentReciever. The extras carry the number,
                // the text, the call type joined with the SIM (e.g. "Missed Call_2") and the
                // CALLLOG id as a string.
                string SENT = "SMS_SENT";
                string DELIVERED = "SMS_DELIVERED";
                string NUMBER = "SMS_NUMBER";
                string MSG = "SMS_MESSAGE";
                string CALLSIM = "CALL_SIM";
                string CALLID = "CALL_IDS";
                // Logged before sending so the row id can travel on the sent and delivery intents.
                int LogId = InputAppLogWithId(Number, "Message Processed", Message, App.SimName(CurrentContext, Sim));
                var sentIntent = new Intent(SENT);
                sentIntent.SetPackage(CurrentContext.PackageName);
                sentIntent.PutExtra(NUMBER, Number);
                sentIntent.PutExtra(MSG, Message);
                sentIntent.PutExtra(CALLSIM, CallType + "_" + Sim.ToString());
                sentIntent.PutExtra(CALLID, LogId.ToString());

                var deliveryIntent = new Intent(DELIVERED);
                deliveryIntent.SetPackage(CurrentContext.PackageName);
                deliveryIntent.PutExtra(NUMBER, Number);
                deliveryIntent.PutExtra(MSG, Message);
                deliveryIntent.PutExtra(CALLSIM, CallType + "_" + Sim.ToString());
                deliveryIntent.PutExtra(CALLID, LogId.ToString());

                SubscriptionManager subscriptionManager = (SubscriptionManager)CurrentContext.GetSystemService(Context.TelephonySubscriptionService);

                // The request code is the message's own log id, so each message keeps its own extras.
                PendingIntent sentPI = PendingIntent.GetBroadcast(CurrentContext, LogId, sentIntent, 0);
                // The delivery PendingIntent has a different action, so it stays separate from the
                // sent one despite the same request code.
                PendingIntent deliveredPI = PendingIntent.GetBroadcast(CurrentContext, LogId, deliveryIntent, 0);

                var SentPendingIntents = new List<PendingIntent> { sentPI };
                var DelPendingIntents = new List<PendingIntent> { deliveredPI };

                // Receivers for both actions are registered through App.RegisterReceiver on every
                // send.
                App.RegisterReceiver(CurrentContext, new SentReciever(), SENT);
                App.RegisterReceiver(CurrentContext, new SentReciever(), DELIVERED);

                var Manager = SmsManager.Default;
                // DivideMessage splits long text into parts, and each intent list holds one
                // PendingIntent for the multipart send.
                var Messages = Manager.DivideMessage(Message);
                // Finds the subscription in the chosen slot; the result is null when that slot has
                // no active SIM.
                var Info = subscriptionManager.GetActiveSubscriptionInfoForSimSlotIndex(SimType);
                bool SendStatus = false;
                if (Info == null)
                {
                    // Hybrid mode retries the next slot. Example: if SimType 0 fails, slot 1 is
                    // tried and used when active; if SimType 1 fails, slot 2 is tried.
                    if (IsHybridSim)
                    {
                        // Let's try it other way
                        Info = subscriptionManager.GetActiveSubscriptionInfoForSimSlotIndex(SimType + 1);
                        if (Info == null)
                        {
                            // The slot number shown in this alert is the retried index.
                            ShowNotification("Sim Alert", "", (SimType + 1).ToString() + " : Reading Failed.\nWe Are Not Able To Read Your Sim Info. Please Check If You Are Able To Receieve Signals.", NotificationId + 1, true, typeof(Settings));
                            SendStatus = false;
                        }
                        else
                        {
                            var MultiManager = SmsManager.GetSmsManagerForSubscriptionId(Info.SubscriptionId);
                            MultiManager.SendMultipartTextMessage(Number, null, Messages, SentPendingIntents, DelPendingIntents);
                            SendStatus = true;
                        }
                    }
                    else
                    {
                        // Without hybrid mode, a missing slot is reported with a forced alert that
                        // links to Settings.
                        ShowNotification("Sim Alert", "", SimType.ToString() + " : Reading Failed.\nMost Probably You Have Inserted Your Default Sim In Sim Slot 2 Instaed Of 1. Either Insert Your Sim In Sim Slot 1 Or Turn On 'Hybrid Sim Option' In Settings Menu.", NotificationId + 1, true, typeof(Settings));
                        SendStatus = false;
                    }
                }
                else
                {
                    var MultiManager = SmsManager.GetSmsManagerForSubscriptionId(Info.SubscriptionId);
                    MultiManager.SendMultipartTextMessage(Number, null, Messages, SentPendingIntents, DelPendingIntents);
                    SendStatus = true;

                }
                // Write Message Log
                WriteLog(Number, Message, Sim, CallType);
                // WriteLog runs just before this for both outcomes, so a failed attempt also
                // counts as sent for today's repeat check. The result alert reuses the caller's id
                // and is not forced.
                ShowNotification((SendStatus ? "Message Processed : " : "Message Failed : ") + Number, "", Message, NotificationId);
            }
            catch (Exception Ex)
            {
                Dictionary<string, string> ExceptionalPair = new Dictionary<string, string>();
                ExceptionalPair.Add("AppClass", "CallReceiver");
                ExceptionalPair.Add("Function", "SendMessage");
                App.LogError(Ex, ExceptionalPair);
                Log.Debug("AppClass : CallReceiver\nFunction : SendMessage", Ex.ToString());
                ShowNotification("Message Exception", "", "Error : " + Ex.Message, NotificationId + 1);
            }

        }
        /// <summary>
        /// Doubles single quotes, so it's becomes it''s; used only for the CALLLOG text in
        /// InputAppLog.
        /// </summary>
        private string Escape(string Raw)
        {
            return Raw.Replace("'", "''");
        }
        /// <summary>
        /// Records an SMS in MESSAGELOG. DATESENT uses yyyy-MM-dd, the same format
        /// IsMessageProcessdAlreadyToday searches for, and SENTBY holds the SIM number.
        /// </summary>
        private void WriteLog(string Number, string Message, int Sim, string CallType)
        {
            string DateStamp = DateTime.Now.ToString("yyyy-MM-dd");
            string TimeStamp = DateTime.Now.ToString("HH:mm:ss");
            string SqlStatement = "INSERT INTO MESSAGELOG(DATESENT,TIMESENT,MSGTYPE,SENTTO,SENTBY,SENTMESSAGE) VALUES(?, ?, ?, ?, ?, ?)";
            App.SmartDatabse.Sqldb.ExecSQL(SqlStatement, new Java.Lang.Object[] { DateStamp, TimeStamp, CallType, Number, Sim, Message });
        }
        /// <summary>
        /// Posts an ALLOW/DECLINE notification for a text reply. Three broadcasts, restricted to
        /// this package, carry the outcome. YES holds everything needed to send: CALLLOG id, SIM,
        /// call type, text, number, channel and package. NO and DELETE carry only the id and
        /// notification id. AllowMessage handles YES and NO, and DeleteMessages handles a
        /// dismissal.
        /// </summary>
        private void AskConfirmation(string Heading, string SubHeading, string Message, string Number, int MsgId, int Sim, string CallType, int Via = 0, int NotificationId = 0)
        {
            Intent Yintent = new Intent();
            Yintent.SetAction("MESSAGE_CONFIRMATION_YES");
            Yintent.SetPackage(CurrentContext.PackageName);
            Yintent.PutExtra("MsgId", MsgId);
            Yintent.PutExtra("Sim", Sim);
            Yintent.PutExtra("CallType", CallType);
            Yintent.PutExtra("Message", Message);
            Yintent.PutExtra("Number", Number);
            Yintent.PutExtra("NotificationId", NotificationId);
            Yintent.PutExtra("Via", Via);
            string WhatsAppPackage;
            // The package name chosen from WhatsAppCode travels in the YES intent.
            if (WhatsAppCode == 1) WhatsAppPackage = "com.whatsapp";
            else WhatsAppPackage = "com.whatsapp.w4b";
            Yintent.PutExtra("WhatsAppPackage", WhatsAppPackage);

            Intent Nintent = new Intent();
            Nintent.SetAction("MESSAGE_CONFIRMATION_NO");
            Nintent.SetPackage(CurrentContext.PackageName);
            Nintent.PutExtra("MsgId", MsgId);
            Nintent.PutExtra("NotificationId", NotificationId);

            Intent Dintent = new Intent();
            Dintent.SetAction("MESSAGE_CONFIRMATION_DELETE");
            Dintent.SetPackage(CurrentContext.PackageName);
            Dintent.PutExtra("MsgId", MsgId);
            Dintent.PutExtra("NotificationId", NotificationId);

            // All three share App.NotificationId as request code but differ by action, so they are
            // separate PendingIntents. CancelCurrent cancels an earlier PendingIntent with the
            // same action and code, so only the newest confirmation's buttons carry live extras.
            PendingIntent Ypi = PendingIntent.GetBroadcast(CurrentContext, App.NotificationId, Yintent, PendingIntentFlags.CancelCurrent);
            PendingIntent Npi = PendingIntent.GetBroadcast(CurrentContext, App.NotificationId, Nintent, PendingIntentFlags.CancelCurrent);
            PendingIntent Dpi = PendingIntent.GetBroadcast(CurrentContext, App.NotificationId, Dintent, PendingIntentFlags.CancelCurrent);
            App.RegisterReceiver(CurrentContext, new AllowMessage(), "MESSAGE_CONFIRMATION_YES");
            App.RegisterReceiver(CurrentContext, new AllowMessage(), "MESSAGE_CONFIRMATION_NO");
            App.RegisterReceiver(CurrentContext, new DeleteMessages(), "MESSAGE_CONFIRMATION_DELETE");
            // The default notification sound and a two-step one-second vibration pattern announce
            // the request.
            Android.Net.Uri AlerSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            // On O and later the notification has no content intent, so only the two buttons or a
            // dismissal send a broadcast.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.O)
            {
                NotificationChannel channel = new NotificationChannel(NotificationChannelId, NotificationChannelName, Android.App.NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public
                };
                (CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager).CreateNotificationChannel(channel);
                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(CurrentContext);
                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(CurrentContext, channel.Id)
                   .SetOngoing(false)
                   .SetSmallIcon(Resource.Mipmap.ic_launcher)
                   .SetLargeIcon(LargeIcon)
                   .SetContentTitle(Heading)
                   .SetContentText(SubHeading)
                   .SetPriority(4)
                   .SetStyle(new NotificationCompat.BigTextStyle())
                   .AddAction(Resource.Drawable.arrowdown, "ALLOW", Ypi)
                   .AddAction(Resource.Drawable.arrowdown, "DECLINE", Npi)
                   .SetDeleteIntent(Dpi)
                   .SetSound(AlerSound)
                   .SetVibrate(new long[] { 1000, 1000 })
                   .SetColor(ContextCompat.GetColor(CurrentContext, Resource.Color.colorPrimary));
                notificationManager.Notify(NotificationId, notificationBuilder.Build());
            }
            else
            {
                // Before O, tapping the body fires the ALLOW intent just as the button does.
                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                Notification notification = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                    .SetContentTitle(Heading)
                    .SetContentText(SubHeading)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetLargeIcon(LargeIcon)
                    .SetContentIntent(Ypi)
                    .AddAction(Resource.Drawable.arrowdown, "ALLOW", Ypi)
                    .AddAction(Resource.Drawable.arrowdown, "DECLINE", Npi)
                    .SetDeleteIntent(Dpi)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(Message))
                    .SetSound(AlerSound)
                    .SetVibrate(new long[] { 1000, 1000 })
                    .Build();
                NotificationManager notificationManager = CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
                notificationManager.Notify(NotificationId, notification);
            }
        }
        /// <summary>
        /// Image version of AskConfirmation. The YES intent carries the file path, number, caption
        /// and package; NO carries the path and notification id; AllowImages handles both. There is
        /// no delete intent and no CALLLOG row. The image is decoded from its path and shown in the
        /// expanded notification.
        /// </summary>
        private void AskConfirmationForImage(string Heading, string SubHeading, string ImageUrl, string Number, int NotificationId = 0)
        {
            Intent Yintent = new Intent();
            Yintent.SetAction("IMAGE_CONFIRMATION_YES");
            Yintent.SetPackage(CurrentContext.PackageName);
            Yintent.PutExtra("LocalPath", ImageUrl);
            Yintent.PutExtra("Number", Number);
            Yintent.PutExtra("Caption", App.SelectedImageCaption);
            Yintent.PutExtra("NotificationId", NotificationId);
            string WhatsAppPackage;
            if (WhatsAppCode == 1) WhatsAppPackage = "com.whatsapp";
            else WhatsAppPackage = "com.whatsapp.w4b";
            Yintent.PutExtra("WhatsAppPackage", WhatsAppPackage);

            Intent Nintent = new Intent();
            Nintent.SetAction("IMAGE_CONFIRMATION_NO");
            Nintent.SetPackage(CurrentContext.PackageName);
            Nintent.PutExtra("LocalPath", ImageUrl);
            Nintent.PutExtra("NotificationId", NotificationId);


            PendingIntent Ypi = PendingIntent.GetBroadcast(CurrentContext, App.NotificationId, Yintent, PendingIntentFlags.CancelCurrent);
            PendingIntent Npi = PendingIntent.GetBroadcast(CurrentContext, App.NotificationId, Nintent, PendingIntentFlags.CancelCurrent);
            App.RegisterReceiver(CurrentContext, new AllowImages(), "IMAGE_CONFIRMATION_YES");
            App.RegisterReceiver(CurrentContext, new AllowImages(), "IMAGE_CONFIRMATION_NO");
            Android.Net.Uri AlerSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);


            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.O)
            {
                NotificationChannel channel = new NotificationChannel(NotificationChannelId, NotificationChannelName, Android.App.NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public
                };
                (CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager).CreateNotificationChannel(channel);
                NotificationManagerCompat notificationManager = NotificationManagerCompat.From(CurrentContext);
                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                // The local image is decoded from the path on every call and used as the
                // BigPicture content.
                Bitmap LocalImage = BitmapFactory.DecodeFile(ImageUrl);
                NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(CurrentContext, channel.Id)
                   .SetOngoing(false)
                   .SetSmallIcon(Resource.Mipmap.ic_launcher)
                   .SetLargeIcon(LargeIcon)
                   .SetContentTitle(Heading)
                   .SetContentText(SubHeading)
                   .SetPriority(4)
                   .SetStyle(new NotificationCompat.BigPictureStyle().BigPicture(LocalImage))
                   .AddAction(Resource.Drawable.arrowdown, "ALLOW", Ypi)
                   .AddAction(Resource.Drawable.arrowdown, "DECLINE", Npi)
                   .SetSound(AlerSound)
                   .SetVibrate(new long[] { 1000, 1000 })
                   .SetColor(ContextCompat.GetColor(CurrentContext, Resource.Color.colorPrimary));
                notificationManager.Notify(NotificationId, notificationBuilder.Build());
            }
            else
            {
                Bitmap LargeIcon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.loginsplash);
                Bitmap LocalImage = BitmapFactory.DecodeFile(ImageUrl);
                // As with text confirmations before O, tapping the body acts as ALLOW.
                Notification notification = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                    .SetContentTitle(Heading)
                    .SetContentText(SubHeading)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher)
                    .SetLargeIcon(LargeIcon)
                    .SetContentIntent(Ypi)
                    .AddAction(Resource.Drawable.arrowdown, "ALLOW", Ypi)
                    .AddAction(Resource.Drawable.arrowdown, "DECLINE", Npi)
                    .SetStyle(new NotificationCompat.BigPictureStyle().BigPicture(LocalImage))
                    .SetSound(AlerSound)
                    .SetVibrate(new long[] { 1000, 1000 })
                    .Build();
                NotificationManager notificationManager = CurrentContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
                notificationManager.Notify(NotificationId, notification);
            }
        }
    }
}
