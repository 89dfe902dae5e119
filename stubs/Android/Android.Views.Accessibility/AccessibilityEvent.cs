// Stand-in for Mono.Android's Android.Views.Accessibility.AccessibilityEvent and EventTypes: what the device tells an
// accessibility service about a window of another app.
using System;

namespace Android.Views.Accessibility
{
    [Flags]
    public enum EventTypes
    {
        ViewClicked = 1,
        ViewLongClicked = 2,
        ViewSelected = 4,
        ViewFocused = 8,
        ViewTextChanged = 16,
        WindowStateChanged = 32,
        NotificationStateChanged = 64,
        WindowContentChanged = 2048,
        AllMask = -1,
    }

    public sealed partial class AccessibilityEvent : Java.Lang.Object
    {
        internal AccessibilityEvent(EventTypes eventType, string packageName, string className, AccessibilityNodeInfo source)
        {
            EventType = eventType;
            PackageName = packageName;
            ClassName = className;
            Source = source;
        }

        public EventTypes EventType { get; }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The node the event is about (the window's root for window changes).</summary>
        public AccessibilityNodeInfo Source { get; }

        public override string ToString() => "AccessibilityEvent{" + EventType + " " + PackageName + "/" + ClassName + "}";
    }
}
