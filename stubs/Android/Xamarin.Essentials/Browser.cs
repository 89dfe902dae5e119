// Stand-in for Xamarin.Essentials.Browser: opens a web page in the device's browser (an intent for another app, which
// the device records).
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every page opens as a plain view intent in a new task; the options' launch mode, title mode
    /// and colours are ignored here, where Essentials uses them for a custom tab.
    /// </summary>
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
    }

    public enum BrowserTitleMode
    {
        Show = 1,
    }

    public partial class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color? PreferredToolbarColor { get; set; }
        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static partial class Browser
    {
        /// <summary>As Xamarin.Essentials: an empty address throws before anything opens.</summary>
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri), "Uri cannot be empty.");
            return OpenAsync(new Uri(uri), options);
        }

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
            intent.AddFlags(ActivityFlags.NewTask);
            Android.Device.Run(() => Android.App.Application.Context.StartActivity(intent));
            return Task.FromResult(true);
        }
    }

    public static partial class VersionTracking
    {
        static Android.Content.PM.PackageInfo Info => Android.App.Application.Context.PackageManager.GetPackageInfo(Android.Device.PackageName, 0);

        public static string CurrentVersion => Info.VersionName;

        public static string CurrentBuild => Info.VersionCode.ToString();
    }
}
