// Stand-in for Mono.Android's Android.Telephony.SubscriptionManager (continued): the SIM slots and the default SMS
// subscription of the device.
namespace Android.Telephony
{
    public partial class SubscriptionManager
    {
        /// <summary>How many SIMs the phone can hold (its slots).</summary>
        public int ActiveSubscriptionInfoCountMax => Device.SimSlotCount;

        /// <summary>The subscription SmsManager.Default sends through (the device's setting, else the first SIM).</summary>
        public static int DefaultSmsSubscriptionId => Device.DefaultSim?.SubscriptionId ?? -1;
    }
}
