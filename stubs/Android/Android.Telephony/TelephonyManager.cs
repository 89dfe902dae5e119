// Stand-in for Mono.Android's Android.Telephony.TelephonyManager, PhoneStateListener and CallState: the device's call
// state, told to the listeners the app registers.
using System;
using Android.Runtime;

namespace Android.Telephony
{
    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2,
    }

    [Flags]
    public enum PhoneStateListenerFlags
    {
        None = 0,
        CallState = 32,
    }

    public partial class PhoneStateListener : Java.Lang.Object
    {
        public PhoneStateListener() { }

        protected PhoneStateListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Told on the main thread when the device's call state changes (and once when it starts listening).
        /// The number is "" unless the app may read the call log.</summary>
        public virtual void OnCallStateChanged([GeneratedEnum] CallState state, string phoneNumber) { }
    }

    public partial class TelephonyManager : Java.Lang.Object
    {
        public const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
        public const string ExtraState = "state";
        public const string ExtraIncomingNumber = "incoming_number";
        public static readonly string ExtraStateIdle = "IDLE";
        public static readonly string ExtraStateRinging = "RINGING";
        public static readonly string ExtraStateOffhook = "OFFHOOK";

        /// <summary>Starts (or with None stops) telling the listener of the events named.</summary>
        public void Listen(PhoneStateListener listener, [GeneratedEnum] PhoneStateListenerFlags events) => Device.ListenPhoneState(listener, events);

        public CallState CallState => Device.CallState;
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly bool telephonyServiceRegistered = RegisterSystemService(TelephonyService, c => new Android.Telephony.TelephonyManager());
    }
}
