// Stand-in for Mono.Android's Android.AccessibilityServices.AccessibilityService, AccessibilityServiceInfo and
// GlobalAction: a service the user turns on in the accessibility settings (see Device.EnableAccessibilityService);
// the device tells it of other apps' windows (those its configuration names) and lets it act on them.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.Accessibility;

namespace Android.AccessibilityServices
{
    public enum GlobalAction
    {
        Back = 1,
    }

    public partial class AccessibilityServiceInfo : Java.Lang.Object
    {
        /// <summary>The events the service hears.</summary>
        public EventTypes EventTypes { get; set; } = EventTypes.AllMask;

        /// <summary>The packages whose windows it hears about; null or empty for every package.</summary>
        public IList<string> PackageNames { get; set; }

        public long NotificationTimeout { get; set; }
    }

    public abstract partial class AccessibilityService : Service
    {
        protected AccessibilityService() { }

        public abstract void OnAccessibilityEvent(AccessibilityEvent e);

        public abstract void OnInterrupt();

        protected virtual void OnServiceConnected() { }

        internal void Connect() => OnServiceConnected();

        public sealed override IBinder OnBind(Intent intent) => null;

        /// <summary>What the service hears, from its configuration (the manifest's meta-data xml) unless it sets its
        /// own.</summary>
        public AccessibilityServiceInfo ServiceInfo { get; set; }

        /// <summary>The root of the window in front when it belongs to another app the device shows; null otherwise.</summary>
        public AccessibilityNodeInfo RootInActiveWindow => Device.ActiveWindowRoot;

        public bool PerformGlobalAction(GlobalAction action) => Device.PerformGlobalAction(action);
    }
}
