// Stand-in for the Microsoft.AppCenter SDK (core, Analytics, Crashes, Distribute): starts, logs to the device's log,
// records tracked errors on the device; no release is ever offered.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Only the members the app calls exist here; AppCenterLog drops Info lines until LogLevel is
    /// lowered to Info or Verbose.
    /// </summary>
    public enum LogLevel
    {
        Verbose = 2,
        Info = 4,
        Assert = 7,
    }

    public partial class AppCenter
    {
        /// <summary>
        /// This ID is made anew on every run, whereas the App Center SDK keeps one install ID
        /// across launches.
        /// </summary>
        static readonly Guid installId = Guid.NewGuid();

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        public static void Start(string appSecret, params Type[] services) =>
            AppCenterLog.Info("AppCenter", "AppCenter started with " + services.Length + " service(s).");

        public static void SetUserId(string userId) { }

        public static Task<Guid?> GetInstallIdAsync() => Task.FromResult<Guid?>(installId);
    }

    public static partial class AppCenterLog
    {
        public static void Info(string tag, string message)
        {
            if (AppCenter.LogLevel <= LogLevel.Info)
                Android.Device.Logger?.Invoke("I/" + tag + ": " + message);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public partial class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public partial class ErrorReport
    {
        public Exception Exception { get; set; }
    }

    public partial class Crashes
    {
        /// <summary>Records a handled error on the device ("error" records), with its properties.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            string text = exception?.GetType().FullName + ": " + exception?.Message;
            if (properties != null && properties.Count > 0)
            {
                var parts = new List<string>();
                foreach (var pair in properties)
                    parts.Add(pair.Key + "=" + pair.Value);
                text += " {" + string.Join(", ", parts) + "}";
            }
            Android.Device.AddRecord("error", text, exception);
        }

        /// <summary>
        /// These always answer false and null here, unlike the SDK after a crash in the previous
        /// session.
        /// </summary>
        public static Task<bool> HasCrashedInLastSessionAsync() => Task.FromResult(false);

        public static Task<ErrorReport> GetLastSessionCrashReportAsync() => Task.FromResult<ErrorReport>(null);
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public enum UpdateAction
    {
        Update = 0,
        Postpone = 1,
    }

    public partial class ReleaseDetails
    {
        public string ShortVersion { get; set; }
        public string Version { get; set; }
        public string ReleaseNotes { get; set; }
        public Uri ReleaseNotesUrl { get; set; }
        public bool MandatoryUpdate { get; set; }
    }

    public delegate bool ReleaseAvailableCallback(ReleaseDetails releaseDetails);

    public partial class Distribute
    {
        /// <summary>Never called: the stand-in offers no release.</summary>
        public static ReleaseAvailableCallback ReleaseAvailable { get; set; }

        public static void NotifyUpdateAction(UpdateAction updateAction) =>
            Android.Device.Logger?.Invoke("I/AppCenterDistribute: update action " + updateAction);
    }
}
