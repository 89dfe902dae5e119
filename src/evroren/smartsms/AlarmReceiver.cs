/*
 * Re-arms call tracking when an alarm broadcast arrives. It swaps the app-wide
 * CallBroadCastReciever for a fresh one registered on the application context, then checks whether
 * PersistService is running. If it is not, it starts that service (as a foreground service from
 * API 26), opens a new SmartDatabase and launches the app's main activity.
 */
using Android.App;
using Android.Content;
using Java.Lang;
using Smart_SMS;
using Smart_SMS.Database;
using System;

namespace evroren.smartsms
{
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context Context, Intent intent)
        {            
            Smart_SMS.App.ProcessLog("AlarmReceiver Recieved : " + System.DateTime.Now);
            // The receiver registered before (at the app's start or by the last alarm) is replaced,
            // so one stays registered.
            if (MainApplication.CallStateReceiver != null)
                Android.App.Application.Context.UnregisterReceiver(MainApplication.CallStateReceiver);
            CallBroadCastReciever callBroadCastReceiver = MainApplication.CallStateReceiver = new CallBroadCastReciever ();
            IntentFilter intentFilter = new IntentFilter();
            intentFilter.AddAction ("android.intent.action.NEW_OUTGOING_CALL");
            intentFilter.AddAction ("android.intent.action.PHONE_STATE");
            Android.App.Application.Context.RegisterReceiver(callBroadCastReceiver, intentFilter);
            Smart_SMS.App.ProcessLog("Reciever Register : " + System.DateTime.Now);

            // The check compares running service class names against the Java class name of
            // PersistService.
            bool Running = IsMyServiceRunning (Context, Class.FromType (typeof (PersistService)));
            if (!Running) {
                Intent service = new Intent(Context, typeof (PersistService));
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                    Context.StartForegroundService (service);
                else
                    Context.StartService (service);
                Smart_SMS.App.SmartDatabse = new SmartDatabase (Context);
                // GetLaunchIntentForPackage gives the activity the launcher would open. NoHistory
                // keeps it out of the back stack once the user leaves it.
                Intent intent1 = Context.PackageManager.GetLaunchIntentForPackage(Context.PackageName);
                intent1.AddFlags (ActivityFlags.NoHistory);
                Context.StartActivity (intent1);
            }
        }

        /// <summary>
        /// Scans every running service reported by the ActivityManager, and returns true if any
        /// class name matches. Passing int.MaxValue asks for no practical limit on the count, and
        /// the loop continues after a match, so entry order does not affect the result.
        /// </summary>
        public bool IsMyServiceRunning (Context Context, Class ServiceClass)
        {
            var manager = (ActivityManager)Context.GetSystemService (Context.ActivityService);
            var running = manager.GetRunningServices (int.MaxValue);
            bool IsRunning = false;
            foreach (var service in running) {                
                if (service.Service.ClassName.Equals (ServiceClass.Name)) {
                    IsRunning = true;
                }
            }            
            return IsRunning;
        }        
    }
}
