using Android.Content;
using Android.Runtime;
using Android.Telephony;

namespace Smart_SMS.CallDetector
{
    /// <summary>
    /// Tracks call state through static flags, so they are shared by every instance, and copies
    /// them into App after each change.
    /// </summary>
    public class PhonesStateListener : PhoneStateListener
    {
        Context CurrentContext;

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
                    // Idle after Ringing with no Offhook counts as missed; Idle after an answered
                    // call only resets the received flag.
                    case CallState.Idle:

                        //Missed
                        if (IsRinging == true && IsCallRecieved == false)
                        {
                            IsCallMissed = true;
                            // IsRinging is cleared only on the missed path, so after an answered
                            // call it stays true, and IsCallMissed is never reset here.
                            IsRinging = false;
                        }

                        IsCallRecieved = false;

                        break;
                    default:
                        break;
                }

                // Runs for every state, so App.PhoneNumber is overwritten with whatever number
                // this callback supplies.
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
