/*
 * Sets up the process when the app starts. It installs TopExceptionHandler for uncaught Java
 * exceptions, keeps the application context in AppContext, and adds a certificate callback that
 * passes only certificates without SSL policy errors. When App.ConfigurePath is true and storage
 * permission is granted (or not required below API 23), it opens the database and starts
 * PersistService if the stored flag says it should run. On every path it registers a
 * CallBroadCastReciever for call broadcasts and stores it in CallStateReceiver.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Java.Lang;
using Smart_SMS.Database;
using System;

namespace evroren.smartsms
{
    public class MainApplication : Android.App.Application
    {
        public static Android.Content.Context AppContext = null;
        /// <summary>
        /// Holds the single registered call receiver, so AlarmReceiver can unregister it before
        /// registering a replacement.
        /// </summary>
        public static CallBroadCastReciever CallStateReceiver = null;

        public MainApplication() : base()
        { }

        /// <summary>
        /// Xamarin calls this constructor when it wraps an existing Java instance of the
        /// application.
        /// </summary>
        protected MainApplication(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public override void OnCreate()
        {
            base.OnCreate();
            Thread.DefaultUncaughtExceptionHandler = new TopExceptionHandler();

            AppContext = ApplicationContext;
            System.Net.ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            if (Smart_SMS.App.ConfigurePath)
            {
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
                {
                    // Without storage permission the database is not opened and the service is not
                    // started, but the call receiver is still registered before returning.
                    if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                    {
                        RegisterBroadcast();
                        return;
                    }
                }
                Smart_SMS.App.SmartDatabse = new SmartDatabase(AppContext);
                if (Smart_SMS.App.SmartDatabse.IsSmartServiceRunning)
                {
                    Intent intent = new Intent(AppContext, typeof(PersistService));
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                        AppContext.StartForegroundService(intent);
                    else
                        AppContext.StartService(intent);
                }
            }
            RegisterBroadcast();            
        }

        public void RegisterBroadcast()
        {
            CallBroadCastReciever callBroadCastReceiver = CallStateReceiver = new CallBroadCastReciever();
            IntentFilter intentFilter = new IntentFilter();
            intentFilter.AddAction("android.intent.action.NEW_OUTGOING_CALL");
            intentFilter.AddAction("android.intent.action.PHONE_STATE");
            // Registered on the application context, so the receiver's lifetime is tied to the
            // process rather than to an activity.
            Android.App.Application.Context.RegisterReceiver(callBroadCastReceiver, intentFilter);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            AppContext.StopService(new Intent(AppContext, typeof(PersistService)));
        }
    }
}
