/*
 * Reacts to the SMS_SENT and SMS_DELIVERED broadcasts for an outgoing message by turning the
 * platform result code into a text report. Each report is built from the intent extras SMS_NUMBER,
 * SMS_MESSAGE and CALL_SIM. It is shown as a notification when the stored sent-message
 * notification setting is on, written through App.ProcessLog, and handed to UpdateDetails.
 * UpdateDetails rewrites the CALLLOG row named by CALL_IDS with a status text. When the intent
 * carries SCHEDULE_ID, EditSchedule maps that text onto the numeric status of the SMSSCHEDULE row.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Telephony;
using Android.Util;

using Smart_SMS;
using Android.Net;
using Smart_SMS.SendMessage;
using Android.App;

namespace evroren.smartsms
{
    public class SentReciever : BroadcastReceiver
    {

        /// <summary>
        /// ResultCode is the code attached to the result broadcast. The action string decides
        /// whether it is read as a send or a delivery outcome, and any other action is ignored.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action.Equals("SMS_SENT"))
            {
                // Ok is sent; Canceled, FirstUser (the generic failure) and every other error code
                // (radio off, no service, null PDU, ...) are failures.
                switch (ResultCode)
                {
                    case Android.App.Result.Ok:
                        // CALL_SIM is split on '_'. The part before the first underscore is shown
                        // as the call type and the second part goes to App.SimName, so "A_B" shows
                        // call type "A" and the name for "B". A value with no underscore makes
                        // index 1 throw.
                        String Result = string.Format("Mobile : {0}\nMessage : {1}\nCall Type : {2}\nVia Sim : {3}\nSend Result : {4}\n\n",
                                        intent.GetStringExtra("SMS_NUMBER"), intent.GetStringExtra("SMS_MESSAGE"),
                                        intent.GetStringExtra("CALL_SIM").Split('_')[0],
                                        App.SimName(context, intent.GetStringExtra("CALL_SIM").Split('_')[1]), "Sent.");
                        // The sent-message notification setting gates the popup in every branch,
                        // delivery reports included. Logging and the database update happen either
                        // way.
                        if (App.SmartDatabse.IsNotificationOnForMessageSent)
                        {
                            DisplayNotification(context, Result);
                        }
                        App.ProcessLog(Result);
                        // Recording "Message Sent" here also sets a linked schedule to status 1 in
                        // UpdateDetails.
                        UpdateDetails(intent.GetStringExtra("CALL_IDS"), "Message Sent",intent);
                        break;
                    case Android.App.Result.Canceled:
                        Result = string.Format("Mobile : {0}\nMessage : {1}\nCall Type : {2}\nVia Sim : {3}\nSend Result : {4}\n\n",
                                        intent.GetStringExtra("SMS_NUMBER"), intent.GetStringExtra("SMS_MESSAGE"),
                                        intent.GetStringExtra("CALL_SIM").Split('_')[0],
                                        App.SimName(context, intent.GetStringExtra("CALL_SIM").Split('_')[1]), "Canceled.");
                        if (App.SmartDatabse.IsNotificationOnForMessageSent)
                        {
                            DisplayNotification(context, Result);
                        }
                        // Canceled is stored as "Message Failed", which sets a linked schedule to
                        // status 2.
                        UpdateDetails(intent.GetStringExtra("CALL_IDS"), "Message Failed",intent);
                        App.ProcessLog(Result);
                        break;
                    case Android.App.Result.FirstUser:
                    // Every code not matched above lands here. The report carries the "First
                    // User." label, but the outcome is stored as a failure, like Canceled.
                    default:
                        Result = string.Format("Mobile : {0}\nMessage : {1}\nCall Type : {2}\nVia Sim : {3}\nSend Result : {4}\n\n",
                                intent.GetStringExtra("SMS_NUMBER"), intent.GetStringExtra("SMS_MESSAGE"),
                                intent.GetStringExtra("CALL_SIM").Split('_')[0],
                                App.SimName(context, intent.GetStringExtra("CALL_SIM").Split('_')[1]), "First User.");
                        if (App.SmartDatabse.IsNotificationOnForMessageSent)
                        {
                            DisplayNotification(context, Result);
                        }
                        UpdateDetails(intent.GetStringExtra("CALL_IDS"), "Message Failed", intent);
                        App.ProcessLog(Result);
                        break;
                }
            }
            else if(intent.Action.Equals("SMS_DELIVERED"))
            {
                // Only Ok, Canceled and FirstUser are handled for delivery reports; any other code
                // gives no log, notification or update.
                switch (ResultCode)
                {
                    case Android.App.Result.Ok:
                        String Result = string.Format("Mobile : {0}\nMessage : {1}\nCall Type : {2}\nVia Sim : {3}\nDelivery Result : {4}\n\n",
                                        intent.GetStringExtra("SMS_NUMBER"), intent.GetStringExtra("SMS_MESSAGE"),
                                        intent.GetStringExtra("CALL_SIM").Split('_')[0],
                                        App.SimName(context, intent.GetStringExtra("CALL_SIM").Split('_')[1]), "Delivered.");
                        if (App.SmartDatabse.IsNotificationOnForMessageSent)
                        {
                            DisplayNotification(context, Result);
                        }
                        App.ProcessLog(Result);
                        // "Message Delivered" updates CALLLOG only. UpdateDetails has no schedule
                        // mapping for it, so a schedule keeps the status set when the send report
                        // arrived.
                        UpdateDetails(intent.GetStringExtra("CALL_IDS"), "Message Delivered",intent);
                        break;
                    case Android.App.Result.Canceled:
                        Result = string.Format("Mobile : {0}\nMessage : {1}\nCall Type : {2}\nVia Sim : {3}\nDelivery Result : {4}\n\n",
                                        intent.GetStringExtra("SMS_NUMBER"), intent.GetStringExtra("SMS_MESSAGE"),
                                        intent.GetStringExtra("CALL_SIM").Split('_')[0],
                                        App.SimName(context, intent.GetStringExtra("CALL_SIM").Split('_')[1]), "Canceled.");
                        if (App.SmartDatabse.IsNotificationOnForMessageSent)
                        {
                            DisplayNotification(context, Result);
                        }
                        App.ProcessLog(Result);
                        // Non-Ok delivery outcomes are stored as "Message Sent", so the call log
                        // keeps the sent state and a linked schedule is set to status 1 again.
                        UpdateDetails(intent.GetStringExtra("CALL_IDS"), "Message Sent",intent);
                        break;
                    case Android.App.Result.FirstUser:
                        Result = string.Format("Mobile : {0}\nMessage : {1}\nCall Type : {2}\nVia Sim : {3}\nDelivery Result : {4}\n\n",
                                intent.GetStringExtra("SMS_NUMBER"), intent.GetStringExtra("SMS_MESSAGE"),
                                intent.GetStringExtra("CALL_SIM").Split('_')[0],
                                App.SimName(context, intent.GetStringExtra("CALL_SIM").Split('_')[1]), "First User.");
                        if (App.SmartDatabse.IsNotificationOnForMessageSent)
                        {
                            DisplayNotification(context, Result);
                        }
                        App.ProcessLog(Result);
                        UpdateDetails(intent.GetStringExtra("CALL_IDS"), "Message Sent",intent);
                        break;
                }
            }
        }

        /// <summary>
        /// Id is the CALL_IDS extra. A null or empty value skips the call log update, but the
        /// schedule step still runs, keyed only on the SCHEDULE_ID extra.
        /// </summary>
        public void UpdateDetails(string Id, string Status,Intent intent)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                string myqry = "UPDATE CALLLOG SET CallType = ? WHERE ID = ?";
                App.SmartDatabse.Sqldb.ExecSQL(myqry, new Java.Lang.Object[] { Status, Id });
            }

            //Edit Schedule
            if (intent.HasExtra("SCHEDULE_ID"))
            {
                // Only these two exact strings map to schedule codes; any other status leaves
                // SMSSCHEDULE untouched.
                if (Status.Equals("Message Sent"))
                    EditSchedule(intent.GetStringExtra("SCHEDULE_ID"), 1);
                else if (Status.Equals("Message Failed"))
                    EditSchedule(intent.GetStringExtra("SCHEDULE_ID"), 2);
            }
        }

        /// <summary>
        /// EditSchedule in DB
        /// </summary>
        /// <param name="ScheduleId"> Schedule ID </param>
        /// <param name="SmsStatus"> 1 - Sent, 2 - Failed</param>
        public void EditSchedule(string ScheduleId, int SmsStatus)
        {
            string myqry = "UPDATE SMSSCHEDULE SET STATUS = ? WHERE SCHEDULEID = ?";
            App.SmartDatabse.Sqldb.ExecSQL(myqry, new Java.Lang.Object[] { SmsStatus, ScheduleId });
        }

        public void DisplayNotification(Context Context, string MsgFormat)
        {
            // A fresh random id for each report keeps successive notifications from sharing one
            // fixed id.
            int iNotificationId = new System.Random().Next();
            ProcessNotifications pn = new ProcessNotifications(Context, iNotificationId);

            pn.ShowNotification("Alert", MsgFormat, iNotificationId, null);

        }

    }
}
