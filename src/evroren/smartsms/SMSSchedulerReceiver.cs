/*
 * Turns a fired schedule alarm into sent SMS. OnReceive reads the SCHEDULE_ID extra, opens the
 * database if needed and looks up the id among the schedules GetScheduledList(0) returns.
 * SendSchedule then resolves the saved SIM to an active subscription, sends the message in parts
 * to every number and logs each number in MESSAGELOG. When that SIM slot is empty, it sets the
 * schedule's STATUS to 2 and shows a failure notification instead. Both notifications use the
 * schedule id as their id, so a later one for the same schedule replaces the earlier.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using Smart_SMS;
using Smart_SMS.Database;
using Smart_SMS.Scheduled;
using Smart_SMS.SendMessage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evroren.smartsms
{
    /// <summary>
    /// Runs when a schedule's alarm fires: sends the schedule's message to each of its numbers through the SIM it
    /// was saved with. SentReciever then marks the schedule sent or failed.
    /// </summary>
    public class SMSSchedulerReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Set on each OnReceive before SendSchedule reads it. Calling SendSchedule on its own
        /// would find it null or left from an earlier broadcast.
        /// </summary>
        private Context CurrentContext;

        public override void OnReceive(Context context, Intent intent)
        {
            CurrentContext = context;
            string ScheduleId = intent.GetStringExtra("SCHEDULE_ID");
            App.ProcessLog("Schedule Broadcast Recieved : " + ScheduleId + " " + DateTime.Now);

            if (string.IsNullOrEmpty(ScheduleId) || !App.ConfigurePath)
                return;

            try
            {
                // The shared database is opened here when nothing has opened it yet, for example
                // when this broadcast is the first thing to run.
                if (App.SmartDatabse == null)
                    App.SmartDatabse = new SmartDatabase(context);

                // Only a pending schedule is sent; a deleted or already sent one is left alone.
                ScheduleItemParam Schedule = App.SmartDatabse.GetScheduledList(0).FirstOrDefault(x => x.ScheduleId == ScheduleId);
                if (Schedule == null)
                    return;

                SendSchedule(Schedule);
            }
            catch (Exception Ex)
            {
                App.ProcessLog("Error Recieved In SMSSchedulerReceiver : " + Ex.Message);
                App.LogError(Ex);
            }
        }

        public void SendSchedule(ScheduleItemParam Schedule)
        {
            int Sim = Convert.ToInt32(Schedule.SimUsed);
            // SIM 2 is slot index 1; any other value is slot 0.
            int SimSlot = Sim == 2 ? 1 : 0;

            // The schedule id doubles as the notification id, so it must be numeric: '42' shows
            // notification 42. A non-numeric id throws, and OnReceive catches and logs it.
            int NotificationId = Convert.ToInt32(Schedule.ScheduleId);
            SubscriptionManager SubManager = (SubscriptionManager)CurrentContext.GetSystemService(Context.TelephonySubscriptionService);
            // Gives null when no active SIM sits in that slot, which the check below handles.
            SubscriptionInfo SimInfo = SubManager.GetActiveSubscriptionInfoForSimSlotIndex(SimSlot);

            if (SimInfo == null)
            {
                string myqry = "UPDATE SMSSCHEDULE SET STATUS = ? WHERE SCHEDULEID = ?";
                // Values bind to the ?s in order, so STATUS gets 2 and SCHEDULEID gets the
                // schedule's id.
                App.SmartDatabse.Sqldb.ExecSQL(myqry, new Java.Lang.Object[] { 2, Schedule.ScheduleId });
                new ProcessNotifications(CurrentContext, NotificationId).ShowNotification("Schedule Failed", "Sim " + Sim + " Is Not Available. Scheduled Message Could Not Be Sent.", NotificationId, typeof(Smart_SMS.Messages.ScheduledMessages));
                return;
            }

            string SMS_SENT = "SMS_SENT";
            string SMS_DELIVERED = "SMS_DELIVERED";

            // A new SentReciever is registered for each status action on every send. It gets the
            // broadcasts below, which SetPackage keeps inside this app.
            App.RegisterReceiver(CurrentContext, new SentReciever(), SMS_SENT);
            App.RegisterReceiver(CurrentContext, new SentReciever(), SMS_DELIVERED);

            SmsManager Manager = SmsManager.GetSmsManagerForSubscriptionId(SimInfo.SubscriptionId);
            // Divided once, so every number gets the same parts.
            IList<string> Parts = Manager.DivideMessage(Schedule.ScheduleMessages);

            // Each number gets its own request code, so its PendingIntents keep its own extras.
            int RequestCode = new Random().Next();
            // Empty pieces are dropped, so 'a,,b,' gives two numbers. Spaces around commas are
            // kept.
            string[] Numbers = Schedule.ScheduleNumbers.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string Number in Numbers)
            {
                // A start of 500 gives 501, 502 and so on for successive numbers.
                RequestCode += 1;

                // SentReciever reads the same extras from both.
                IList<PendingIntent> ResultIntents(string Action)
                {
                    Intent StatusIntent = new Intent(Action);
                    StatusIntent.SetPackage(CurrentContext.PackageName);
                    StatusIntent.PutExtra("SMS_NUMBER", Number);
                    StatusIntent.PutExtra("SMS_MESSAGE", Schedule.ScheduleMessages);
                    StatusIntent.PutExtra("CALL_SIM", "Scheduled Message_" + Sim);
                    StatusIntent.PutExtra("SCHEDULE_ID", Schedule.ScheduleId);
                    // The two intents differ in action, so sharing a request code still gives two
                    // separate PendingIntents.
                    return new List<PendingIntent> { PendingIntent.GetBroadcast(CurrentContext, RequestCode, StatusIntent, 0) };
                }

                Manager.SendMultipartTextMessage(Number, null, Parts, ResultIntents(SMS_SENT), ResultIntents(SMS_DELIVERED));
                // Logged once the number is handed to SmsManager, before any sent result is known.
                WriteLog(Number, Schedule.ScheduleMessages, Sim);
            }

            // Shown after every number is handed over, whatever SentReciever later reports. The
            // count is every number in the list.
            new ProcessNotifications(CurrentContext, NotificationId).ShowNotification("Scheduled Message Sent", "Scheduled Message Sent To " + Numbers.Length + " Number(s).", NotificationId, typeof(Smart_SMS.Messages.ScheduledMessages));
        }

        /// <summary>
        /// Date and time go into separate columns as local yyyy-MM-dd and HH:mm:ss strings. MSGTYPE
        /// is always 'Scheduled Message' and SENTBY holds the SIM number.
        /// </summary>
        public void WriteLog(string Number, string Message, int Sim)
        {
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            string time = DateTime.Now.ToString("HH:mm:ss");

            string query = "INSERT INTO MESSAGELOG(DATESENT,TIMESENT,MSGTYPE,SENTTO,SENTBY,SENTMESSAGE) VALUES(?, ?, ?, ?, ?, ?)";
            App.SmartDatabse.Sqldb.ExecSQL(query, new Java.Lang.Object[] { date, time, "Scheduled Message", Number, Sim, Message });
        }
    }
}
