// Stand-in for Mono.Android's Android.Content.Context: the app's view of the device (files, resources, system
// services, content, components).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string ClipboardService = "clipboard";
        public const string DownloadService = "download";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string TelephonySubscriptionService = "telephony_subscription_service";

        // Explicit, so the static field initializers of every partial file (service registrations) run before the
        // first use of the type.
        static Context() { }

        protected Context() { }

        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual string PackageName => Device.PackageName;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>The text of a string resource of the app.</summary>
        public string GetString(int resId) => Resources.GetString(resId);

        #region Components

        public virtual void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent service) => Device.StartService(this, service, false);

        public virtual ComponentName StartForegroundService(Intent service) => Device.StartService(this, service, true);

        public virtual bool StopService(Intent name) => Device.StopService(name);

        public virtual void SendBroadcast(Intent intent) => Device.SendBroadcast(this, intent, Android.App.Result.Ok);

        /// <summary>Registers a receiver for the broadcasts the filter matches; returns null (no sticky broadcast).</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.RegisterReceiver(this, receiver, filter);
            return null;
        }

        /// <summary>Registers a receiver that only senders holding the permission reach.</summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, string broadcastPermission, Android.OS.Handler scheduler)
        {
            Device.RegisterReceiver(this, receiver, filter, broadcastPermission);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Device.UnregisterReceiver(receiver);

        #endregion

        public virtual Resources Resources => Resources.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        /// <summary>The app's private files folder (files/ under the app's data folder).</summary>
        public virtual Java.IO.File FilesDir
        {
            get
            {
                string path = Path.Combine(Device.DataFolder, "data", PackageName, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        /// <summary>The app's folder on shared storage: Android/data/package/files[/type].</summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            string path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Android", "data", PackageName, "files");
            if (!string.IsNullOrEmpty(type))
                path = Path.Combine(path, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>Whether the app holds a permission: the device's grant (below SDK 23 every permission is granted at
        /// install, unless the device's setting denies it).</summary>
        public virtual Permission CheckSelfPermission(string permission) => Device.Holds(permission) ? Permission.Granted : Permission.Denied;

        #region System services

        static Dictionary<string, Func<Context, Java.Lang.Object>> services;

        static Dictionary<string, Func<Context, Java.Lang.Object>> Services => services ?? (services = new Dictionary<string, Func<Context, Java.Lang.Object>>());

        /// <summary>
        /// Makes GetSystemService(name) answer with what the factory gives. Other parts of the stand-in register
        /// their managers this way, from a static field initializer in their own partial Context part:
        /// <c>static readonly bool xRegistered = RegisterSystemService(XService, c => new XManager());</c>
        /// </summary>
        public static bool RegisterSystemService(string name, Func<Context, Java.Lang.Object> factory)
        {
            lock (Services) Services[name] = factory;
            return true;
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            Func<Context, Java.Lang.Object> factory;
            lock (Services)
                Services.TryGetValue(name, out factory);
            return factory?.Invoke(this);
        }

        #endregion
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        protected ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context BaseContext { get; }
    }
}
