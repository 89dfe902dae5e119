/*
 * Turns raw phone-state and outgoing-call broadcasts into call events handed to CallReceiver
 * through IProcessCalls. An outgoing-call broadcast reports its start immediately. Phone-state
 * broadcasts are mapped to CallState and passed to OnCallStateChanged, a small state machine that
 * compares each new state with the last one. The last state and the call's number, start time and
 * direction are held in static fields, so they persist across the separate instances that receive
 * each broadcast. CallingSim is always 1 and LookUpUri is never assigned, so every event carries
 * SIM 1 and a null lookup.
 */
using Android.Content;
using Android.Net;
using Android.Telephony;
using Smart_SMS.CallDetector;
using System;
using System.Collections.Generic;

namespace evroren.smartsms
{
    public class CallBroadCastReciever : BroadcastReceiver
    {
        /// <summary>
        /// The callbacks CallReceiver provides. Each receives the context, the number, the relevant
        /// times, a SIM id and an optional lookup string.
        /// </summary>
        public interface IProcessCalls
        {
            void OnIncomingCallReceived(Context ctx, string number, DateTime start, int CallingSim, string LookUp = "");
            void OnIncomingCallAnswered(Context ctx, string number, DateTime start, int CallingSim, string LookUp = "");
            void OnIncomingCallEnded(Context ctx, string number, DateTime start, DateTime end, int CallingSim, string LookUp = "");
            void OnMissedCall(Context ctx, string number, DateTime start, int CallingSim, string LookUp = "");

            void OnOutgoingCallStarted(Context ctx, string number, DateTime start, int CallingSim, string LookUp = "");
            void OnOutgoingCallEnded(Context ctx, string number, DateTime start, DateTime end, int CallingSim, string LookUp = "");
        }

        //-------------Variables, Initializers, Constructors ................BEGIN

        private static CallState LastState = CallState.Idle;
        /// <summary>
        /// Set on Ringing and on Offhook, and read when Idle ends the call.
        /// </summary>
        private static DateTime CallStartTime;
        /// <summary>
        /// True after a ring, whether or not it was answered; false after an Offhook that did not
        /// follow Ringing.
        /// </summary>
        private static bool IsIncoming;
        /// <summary>
        /// Holds the current call's number across broadcasts until Idle clears it.
        /// </summary>
        private static string SavedNumber;

        //Incoming Holder
        private static readonly int CallingSim = 1;
        /// <summary>
        /// Static readonly with no initializer, so it stays null.
        /// </summary>
        public static readonly string LookUpUri;

        //Outgoing Holder, Not IN SIM Specified, Will Be Processed By Device Holder But Will Send From Sim Specified
        private static readonly string PhoneNumberExtra = "android.intent.extra.PHONE_NUMBER";
        /// <summary>
        /// Matches the action that MainApplication and AlarmReceiver register this receiver for.
        /// </summary>
        private static readonly string OutgoingCallIntent = "android.intent.action.NEW_OUTGOING_CALL";
        //-------------Variables, Initializers, Constructors ................END

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                Smart_SMS.App.ProcessLog("Brodcast Recieved : " + System.DateTime.Now);

                // Opens the database if this broadcast arrives before anything else has set it.
                if (Smart_SMS.App.SmartDatabse == null)
                    Smart_SMS.App.SmartDatabse = new Smart_SMS.Database.SmartDatabase(context);

                if (intent.Action.Equals(OutgoingCallIntent))
                {
                    // Saved so the Idle that ends the call can report the number; LastState is not
                    // touched here.
                    SavedNumber = intent.Extras.GetString(PhoneNumberExtra);
                    IProcessCalls Pro = new CallReceiver(context);
                    Pro.OnOutgoingCallStarted(context, SavedNumber, DateTime.Now, CallingSim, LookUpUri);
                }
                else
                {
                    string state = intent.Extras.GetString(TelephonyManager.ExtraState);
                    string incomingNumber = intent.Extras.GetString(TelephonyManager.ExtraIncomingNumber);
                    // From Android 9 each state comes twice, and only the copy for apps that may read
                    // the call log has the number extra (empty for a hidden caller); the bare copy is
                    // dropped. Other broadcasts without a number still move the state machine.
                    if (!intent.HasExtra(TelephonyManager.ExtraIncomingNumber) && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P) return;
                    // An unrecognised state string falls back to Idle.
                    CallState CT = CallState.Idle;
                    if (state.Equals(TelephonyManager.ExtraStateIdle))
                        CT = CallState.Idle;
                    else if (state.Equals(TelephonyManager.ExtraStateOffhook))
                        CT = CallState.Offhook;
                    else if (state.Equals(TelephonyManager.ExtraStateRinging))
                        CT = CallState.Ringing;
                    OnCallStateChanged(context, CT, incomingNumber, CallingSim);
                }
            }
            catch (System.Exception Ex)
            {
                Dictionary<string, string> ErrorData = new Dictionary<string, string>()
                {
                    { "Method", "OnReceive"},
                    { "Class", "CallBroadCastReciever.cs"},
                    { "Error", Ex.Message}
                };
                Smart_SMS.App.LogError(Ex, ErrorData);
                Android.Util.Log.Debug("CallBroadCastReciever:OnReceive", Ex.Message);
            }
        }

        public void OnCallStateChanged(Context context, CallState state, string number, int SimId)
        {
            // Repeated states are ignored; for example, two Ringing broadcasts in a row report one
            // incoming call.
            if (LastState == state)
                return;

            // A ring starts a call with its number (none for a hidden caller); a later state
            // without one keeps the number of its call.
            if (state == CallState.Ringing || !string.IsNullOrEmpty(number)) SavedNumber = number ?? "";
            IProcessCalls Pro = new CallReceiver(context);

            switch (state)
            {
                case CallState.Ringing:
                    //Incoming Call Started.
                    IsIncoming = true;
                    CallStartTime = DateTime.Now;
                    // Ringing passes the raw number argument, while the later events pass
                    // SavedNumber.
                    Pro.OnIncomingCallReceived(context, number, CallStartTime, SimId, LookUpUri);
                    break;
                case CallState.Offhook:
                    // Offhook right after Ringing is an answered incoming call. Offhook from any
                    // other state is outgoing: its start time is recorded, but only the
                    // outgoing-call broadcast reports it.
                    if (LastState != CallState.Ringing)
                    {
                        //Some Outgoing Happened.
                        IsIncoming = false;
                        CallStartTime = DateTime.Now;
                    }
                    else
                    {
                        //Incoming Answered.
                        IsIncoming = true;
                        CallStartTime = DateTime.Now;
                        Pro.OnIncomingCallAnswered(context, SavedNumber, CallStartTime, SimId, LookUpUri);
                    }
                    break;
                case CallState.Idle:
                    // Idle closes the call. Coming straight from Ringing it is a missed call;
                    // otherwise IsIncoming chooses between incoming-ended and outgoing-ended, with
                    // the end time set to now. For example, Ringing, Offhook, Idle yields
                    // received, answered and ended.
                    if (LastState == CallState.Ringing)
                    {
                        //One Missed Call. Incoming Call Rejected.
                        Pro.OnMissedCall(context, SavedNumber, CallStartTime, SimId, LookUpUri);
                    }
                    else if (IsIncoming)
                    {
                        //An Incoming Call Has Been Finished.
                        Pro.OnIncomingCallEnded(context, SavedNumber, CallStartTime, DateTime.Now, SimId, LookUpUri);
                    }
                    else
                    {
                        //The Outgoing Call Has Been Made.
                        Pro.OnOutgoingCallEnded(context, SavedNumber, CallStartTime, DateTime.Now, SimId, LookUpUri);
                    }
                    // Cleared so the next call starts without a number.
                    SavedNumber = "";
                    break;
            }

            // Updated only after the switch, so each branch above still sees the previous state.
            LastState = state;
        }

        /// <summary>
        /// Returns true only when exactly one subscription is active. A null list, or zero or
        /// several subscriptions, returns false.
        /// </summary>
        public bool IsSingleSim(Android.Content.Context CurrentContext)
        {
            SubscriptionManager SmsSubManager = (SubscriptionManager)CurrentContext.GetSystemService(Context.TelephonySubscriptionService);
            IList<SubscriptionInfo> Subscriptions = SmsSubManager.ActiveSubscriptionInfoList;
            if (Subscriptions != null && Subscriptions.Count == 1)
                return true;
            else
                return false;
        }
    }
}
