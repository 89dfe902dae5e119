// Stand-in for Mono.Android's Android.App.Service and ActivityManager: the app's background components, started and
// stopped by the device (see Device.Services), and the list of those running.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public abstract partial class Service : ContextWrapper
    {
        protected Service() : base((Context)null) { }

        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Application Application => Application.Context as Application;

        internal int LastStartId;

        /// <summary>Whether the service runs in the foreground (StartForeground was called and not undone).</summary>
        public bool IsForeground { get; private set; }

        public int ForegroundNotificationId { get; private set; }

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy() { }

        /// <summary>Runs in the foreground, showing its ongoing notification.</summary>
        public void StartForeground(int id, Notification notification)
        {
            // Android 9 and later throw a SecurityException here unless the app holds the
            // FOREGROUND_SERVICE permission. This stub checks nothing and always goes foreground.
            IsForeground = true;
            ForegroundNotificationId = id;
            notification.Ongoing = true;
            NotificationManager.Instance.Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            IsForeground = false;
            if (removeNotification)
                NotificationManager.Instance.Cancel(ForegroundNotificationId);
        }

        public void StopSelf() => Device.StopSelf(this);
    }

    public partial class ActivityManager : Java.Lang.Object
    {
        public partial class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
            public bool Foreground { get; set; }
        }

        /// <summary>The app's running services (other apps' are not listed since Android 8).</summary>
        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            var list = new List<RunningServiceInfo>();
            foreach (var service in Device.Services)
            {
                if (list.Count >= maxNum)
                    break;
                list.Add(new RunningServiceInfo
                {
                    Service = new ComponentName(Device.PackageName, Java.Lang.Class.JavaName(service.GetType())),
                    Foreground = service.IsForeground,
                });
            }
            return list;
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly bool activityServiceRegistered = RegisterSystemService(ActivityService, c => new Android.App.ActivityManager());
    }
}
