/*
 * Tracks phone call state across callbacks and classifies a call that rang and went idle without
 * going off-hook as missed. After each callback it copies the number and the three flags into
 * App's static fields for other code to read.
 */
using Android.Content;
using Android.Runtime;
using Android.Telephony;

namespace Smart_SMS.CallDetector
{
    public class PhonesStateListener : PhoneStateListener
    {
        Context CurrentContext;

        /// <summary>
        /// Static, so all instances of this listener share the same flags.
        /// </summary>
        static bool IsRinging;
        static bool IsCallRecieved;
        static bool IsCallMissed;

        public PhonesStateListener(Context context)
        {
            CurrentContext = context;
        }

        public override void OnCallStateChanged([GeneratedEnum] CallState state, string phoneNumber)
        {
            base.OnCallStateChanged(state, phoneNumber);

            try
            {
                switch (state)
                {
                    case CallState.Ringing:
                        IsRinging = true;
                        break;
                    case CallState.Offhook:
                        IsCallRecieved = true;
                        break;
                    // Idle after Ringing with no Offhook counts as missed; Idle after any other
                    // call clears the missed flag. Every Idle ends the call, so all flags reset.
                    case CallState.Idle:

                        //Missed
                        if (IsRinging == true && IsCallRecieved == false)
                        {
                            // Ringing then Idle sets this true, while Ringing, Offhook, Idle sets
                            // it false. Ringing and Offhook callbacks leave it alone, so it keeps
                            // its value until the next Idle.
                            IsCallMissed = true;
                            IsRinging = false;
                        }
                        else
                            IsCallMissed = false;

                        IsCallRecieved = false;
                        IsRinging = false;

                        break;
                    default:
                        break;
                }

                // The number and flags are copied on every state, including Idle. Any exception
                // inside the try is caught and ignored.
                App.PhoneNumber = phoneNumber;
                App.IsRinging = IsRinging;
                App.IsCallMissed = IsCallMissed;
                App.IsCallRecieved = IsCallRecieved;
            }

            catch
            {
            }
        }
    }
}
