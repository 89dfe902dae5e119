// Stand-in for Mono.Android's Android.Telephony.SubscriptionManager and SubscriptionInfo: the device's SIMs.
using System.Collections.Generic;
using Android.Content;

namespace Android.Telephony
{
    public partial class SubscriptionInfo : Java.Lang.Object
    {
        internal SubscriptionInfo(Device.Sim sim)
        {
            SimSlotIndex = sim.SlotIndex;
            SubscriptionId = sim.SubscriptionId;
            CarrierName = sim.CarrierName;
            DisplayName = sim.DisplayName;
            Number = sim.Number;
        }

        public int SimSlotIndex { get; }
        public int SubscriptionId { get; }
        public string CarrierName { get; }
        public string DisplayName { get; }
        public string Number { get; }
    }

    public partial class SubscriptionManager : Java.Lang.Object
    {
        /// <summary>The active SIMs in the order the device lists them; null when there is none.</summary>
        public IList<SubscriptionInfo> ActiveSubscriptionInfoList
        {
            get
            {
                // No permission is checked, unlike Android, which throws SecurityException when
                // the app lacks READ_PHONE_STATE.
                var list = new List<SubscriptionInfo>();
                lock (Device.Sims)
                    foreach (var sim in Device.Sims)
                        list.Add(new SubscriptionInfo(sim));
                return list.Count == 0 ? null : list;
            }
        }

        public SubscriptionInfo GetActiveSubscriptionInfoForSimSlotIndex(int slotIndex)
        {
            lock (Device.Sims)
                foreach (var sim in Device.Sims)
                    if (sim.SlotIndex == slotIndex)
                        return new SubscriptionInfo(sim);
            return null;
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly bool subscriptionServiceRegistered = RegisterSystemService(TelephonySubscriptionService, c => new Android.Telephony.SubscriptionManager());
    }
}
