/*
 * Launcher activity, marked NoHistory so it is not kept in the back stack. It starts App Center
 * and adds Distribute only when App.IsAppCenter is set. It tags the session with the saved mobile
 * number and logs install and crash details asynchronously. It then opens PermissionActivity if
 * App.ConfigurePath is set. A url action in the launch extras is copied to App.OpenWebUrl, and
 * OnReleaseAvailable stores update details in App fields for other screens to read.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Firebase.Iid;
using System;
using Android.Widget;
using Microsoft.AppCenter;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace Smart_SMS
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.Splash", MainLauncher = true, NoHistory = true, Name = "evroren.smartsms.SplashActivity")]
    public class SplashActivity : Activity
    {
        const string LogTag = "SmartMessageApplication";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
            // The callback is registered before AppCenter.Start, so any release check made after
            // starting can reach it.
            Microsoft.AppCenter.Distribute.Distribute.ReleaseAvailable = OnReleaseAvailable;
            if (App.IsAppCenter == true)
                AppCenter.Start("<APP_CENTER_APP_SECRET>", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes), typeof(Microsoft.AppCenter.Distribute.Distribute));
            else
                AppCenter.Start("<APP_CENTER_APP_SECRET>", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            // The saved mobile number becomes the App Center user id. It is skipped when nothing
            // has been saved yet.
            string User_AppCenterID = App.GetSettings("MobileNo");
            if (!string.IsNullOrEmpty(User_AppCenterID))
            {
                AppCenter.SetUserId(User_AppCenterID);
            }
            CreateEnvironment();
            // If path configuration fails, only a toast is shown and no next screen is opened.
            if (App.ConfigurePath == true)
                StartPermissionWindows();
            else
                Toast.MakeText(this, "Error While Configuring Path.", ToastLength.Long).Show();
            // StartPermissionWindows only queues the StartActivity call to run later on the UI
            // thread. This means App.OpenWebUrl is set before PermissionActivity starts.
            if (Intent.Extras != null) // Just to check if this is a valid intent
            {
                string Action = Intent.Extras.GetString("action");
                if (!string.IsNullOrEmpty(Action))
                {
                    if (Action == NoStringsAttach.Url)
                    {
                        // Get Url Set Here
                        App.OpenWebUrl = Intent.Extras.GetString(NoStringsAttach.ActionDestination);
                    }
                }
            }
        }

        public void CreateEnvironment()
        {
            // The three lookups run without blocking OnCreate, and their continuations only write
            // log lines. When there was no previous crash, Report.Result is null and the ?.
            // operator logs an empty exception value.
            AppCenter.GetInstallIdAsync().ContinueWith(InstallId =>
            {
                AppCenterLog.Info(LogTag, "AppCenter.InstallId = " + InstallId.Result.ToString());
            });
            Crashes.HasCrashedInLastSessionAsync().ContinueWith(HasCrashed =>
            {
                AppCenterLog.Info(LogTag, "Crashes.HasCrashedInLastSession = " + HasCrashed.Result.ToString());
            });
            Crashes.GetLastSessionCrashReportAsync().ContinueWith(Report =>
            {
                AppCenterLog.Info(LogTag, "Crashes.LastSessionCrashReport.Exception = " + Report.Result?.Exception);
            });
        }

        public void StartPermissionWindows()
        {
            try
            {
                // The task is created cold. It does not run until Start is called, after the
                // continuation is attached.
                Task sampleTask = new Task(() => {
                    Task.Delay(100);
                });

                // Scheduling on the current synchronization context makes the continuation run on
                // the UI thread, where StartActivity has to be called.
                sampleTask.ContinueWith((t) => {
                    StartActivity(new Intent(Application.Context, typeof(Smart_SMS.Permission.PermissionActivity)));
                }, TaskScheduler.FromCurrentSynchronizationContext());

                sampleTask.Start();
            }
            catch (Exception ec)
            {
                Toast.MakeText(this, ec.Message, ToastLength.Long).Show();
                // The error report is tagged with the page and function name before it is passed
                // to App.LogError.
                var attributes = new Dictionary<string, string> { { "AppPage", "SplashActivity" }, { "Function", "StartPermissionWindows()" } };
                App.LogError(ec, attributes);
            }
        }

        /// <summary>
        /// Copies the release details into App so other screens can offer the update. Returning
        /// true tells Distribute that the app handles the prompt, so the library's default update
        /// dialog is not shown.
        /// </summary>
        public bool OnReleaseAvailable(Microsoft.AppCenter.Distribute.ReleaseDetails ReleaseDetails)
        {
            App.VersionName = ReleaseDetails.ShortVersion;
            App.VersionCode = ReleaseDetails.Version;
            App.ReleaseNotes = ReleaseDetails.ReleaseNotes;
            App.ReleaseNotesUrl = ReleaseDetails.ReleaseNotesUrl;
            App.IsAppUpdateAvailable = true;
            App.IsUpdateMandatory = ReleaseDetails.MandatoryUpdate;
            return true;
        }
    }
}
