/*
 * Keeps a clipboard listener and a call-state listener alive inside a foreground service, handing
 * their events to ClipboardListener and PhonesStateListener. OnStartCommand can run many times, so
 * each listener is registered only while its field is null. OnDestroy unregisters both, clears the
 * fields, cancels the alarm and removes the notification. The notification and the alarm's
 * PendingIntent are built anew on each read of their properties. Because the PendingIntent built
 * each time is equal to the last, setting and cancelling the alarm always address the same one.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using Smart_SMS;
using Smart_SMS.CallDetector;
using System;

namespace evroren.smartsms
{
    /// <summary>
    /// The app's foreground service: while it runs, copied numbers and call states are listened for, and a
    /// repeating alarm brings it back if it is gone.
    /// </summary>
    public class PersistService : Service
    {
        /// <summary>
        /// StartForeground needs a nonzero notification id. The request code ties the alarm's set
        /// and cancel to one PendingIntent.
        /// </summary>
        const int ServiceNotificationId = 1070;
        const int WatchdogRequestCode = 1071;
        /// <summary>
        /// On Android 8 and later the channel is created under this id before each notification is
        /// built.
        /// </summary>
        readonly string NotificationChannelId = "evroren.persist";
        readonly string NotificationChannelName = "evroren.smartsms.persist";

        ClipboardListener ClipListener;
        PhonesStateListener PhoneListener;

        /// <summary>
        /// Returning null means the service can be started but not bound.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Every start, including one from StartForegroundService, must show the notification.
            StartForeground(ServiceNotificationId, ServiceNotification);

            // Guarded so repeated starts do not add a second clipboard listener.
            if (ClipListener == null)
            {
                ClipListener = new ClipboardListener();
                ClipboardManager Clipboard = (ClipboardManager)GetSystemService(ClipboardService);
                Clipboard.AddPrimaryClipChangedListener(ClipListener);
            }

            if (PhoneListener == null)
            {
                PhoneListener = new PhonesStateListener(this);
                TelephonyManager Telephony = (TelephonyManager)GetSystemService(TelephonyService);
                // CallState limits the callbacks to call state changes.
                Telephony.Listen(PhoneListener, PhoneStateListenerFlags.CallState);
            }

            // Setting the alarm again on each start moves its first firing to fifteen minutes
            // after the latest start.
            SetWatchdogAlarm();
            App.ProcessLog("PersistService Started : " + DateTime.Now);

            // Sticky asks the system to recreate the service after it is killed and call
            // OnStartCommand again, possibly with a null intent.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            if (ClipListener != null)
            {
                ClipboardManager Clipboard = (ClipboardManager)GetSystemService(ClipboardService);
                Clipboard.RemovePrimaryClipChangedListener(ClipListener);
                ClipListener = null;
            }

            if (PhoneListener != null)
            {
                TelephonyManager Telephony = (TelephonyManager)GetSystemService(TelephonyService);
                // Listening with None removes the call-state listener.
                Telephony.Listen(PhoneListener, PhoneStateListenerFlags.None);
                PhoneListener = null;
            }

            AlarmManager Alarm = (AlarmManager)GetSystemService(AlarmService);
            // Cancel finds the alarm because WatchdogIntent builds an equal PendingIntent with the
            // same receiver and request code.
            Alarm.Cancel(WatchdogIntent);

            // Passing true also removes the ongoing notification.
            StopForeground(true);
            App.ProcessLog("PersistService Stopped : " + DateTime.Now);
            base.OnDestroy();
        }

        /// <summary>
        /// Every fifteen minutes AlarmReceiver registers the call receiver again and restarts this service if it
        /// has gone. The same request code replaces the alarm on each start.
        /// </summary>
        void SetWatchdogAlarm()
        {
            AlarmManager Alarm = (AlarmManager)GetSystemService(AlarmService);
            // Uses wall-clock time to match RtcWakeup. Started at 10:00, the alarm first fires at
            // 10:15 and then every fifteen minutes, waking the device.
            long FirstAt = Java.Lang.JavaSystem.CurrentTimeMillis() + AlarmManager.IntervalFifteenMinutes;
            Alarm.SetRepeating(AlarmType.RtcWakeup, FirstAt, AlarmManager.IntervalFifteenMinutes, WatchdogIntent);
        }

        PendingIntent WatchdogIntent
        {
            get
            {
                Intent AlarmIntent = new Intent(this, typeof(AlarmReceiver));
                // UpdateCurrent keeps one PendingIntent for this request code and refreshes it
                // instead of adding another.
                return PendingIntent.GetBroadcast(this, WatchdogRequestCode, AlarmIntent, PendingIntentFlags.UpdateCurrent);
            }
        }

        Notification ServiceNotification
        {
            get
            {
                // Channels exist only from Android 8 (API 26). Creating a channel with an existing
                // id adds no second channel.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // Low importance shows the notification without sound.
                    NotificationChannel Channel = new NotificationChannel(NotificationChannelId, NotificationChannelName, NotificationImportance.Low);
                    NotificationManager Manager = (NotificationManager)GetSystemService(NotificationService);
                    Manager.CreateNotificationChannel(Channel);
                }

                // Tapping the notification opens SplashActivity.
                PendingIntent Pending = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(SplashActivity)), 0);
                Bitmap LargeImageView = BitmapFactory.DecodeResource(Resources, Resource.Drawable.logo);

                return new NotificationCompat.Builder(this, NotificationChannelId)
                    .SetOngoing(true)
                    .SetSmallIcon(Resource.Drawable.NotificationNewLogo)
                    .SetLargeIcon(LargeImageView)
                    .SetContentTitle("Smart SMS")
                    .SetContentText("Smart SMS Is Running.")
                    .SetContentIntent(Pending)
                    .SetColor(ContextCompat.GetColor(this, Resource.Color.wpColorPrimaryDark))
                    .Build();
            }
        }
    }
}
