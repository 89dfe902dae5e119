/*
 * Handles the action buttons of image-sharing and chat notifications and posts its own
 * notifications when needed. OnReceive branches on the intent action. A confirm action builds a
 * JPEG send intent aimed at the chosen package and cancels the originating notification. A decline
 * action only cancels it, and the open action launches a chat URL. ShowNotification posts a
 * message unless the SETTINGS table turns notifications off. On Android O and later it also
 * creates a channel and a group summary.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;

using Android.OS;
using Android.Widget;

namespace Smart_SMS.CallDetector
{
    public class AllowImages : BroadcastReceiver
    {
        /// <summary>
        /// Assigned at the start of every OnReceive and read by ShowNotification, so it must be set
        /// before ShowNotification runs.
        /// </summary>
        Context CurrentContext;
        static readonly string NotificationChannelId = "evroren";
        static readonly string NotificationChannelName = "evroren.smartsms";
        /// <summary>
        /// Shared by the summary and the child notifications so the system bundles them together.
        /// </summary>
        static readonly string NotificationChannelGroupKey = "evroren.smartsms.groups";
        public override void OnReceive(Context context, Intent intent)
        {
            CurrentContext = context;
            var mgr = (Android.App.NotificationManager)context.GetSystemService(Android.Content.Context.NotificationService);
            if (intent.Action.Equals("IMAGE_CONFIRMATION_YES"))
            {
                var LocalPath = intent.GetStringExtra("LocalPath");
                // Falls back to 0 when the extra is missing, so a cancel would then target
                // notification 0.
                int Notification_Id = intent.GetIntExtra("NotificationId", 0);
                var Number = intent.GetStringExtra("Number");
                var Caption = intent.GetStringExtra("Caption");
                var PackageName = intent.GetStringExtra("WhatsAppPackage");
                var shareIntent = new Intent(Intent.ActionSend);
                shareIntent.SetType("image/jpeg");
                var photo = new Java.IO.File(LocalPath);
                // The file is exposed through a content URI from the app's provider rather than a
                // raw file path.
                shareIntent.PutExtra(Intent.ExtraStream, evroren.smartsms.FilesProvider.GetPhotoUri(CurrentContext, photo));
                shareIntent.PutExtra(Intent.ExtraText, Caption);
                shareIntent.PutExtra("jid", (Number.Replace("+", "")) + "@s.whatsapp.net");
                if (App.IsPackageInstalled(PackageName, Android.App.Application.Context.PackageManager))
                {
                    shareIntent.SetPackage(PackageName);
                    shareIntent.AddFlags(ActivityFlags.NewTask);
                    CurrentContext.StartActivity(shareIntent);
                    mgr.Cancel(Notification_Id);
                    // Returning here skips the close-system-dialogs broadcast at the end of the
                    // method.
                    return;
                }
                else
                {
                    // Force bypasses the settings check so this warning always appears. Id+1 posts
                    // it alongside the original notification, which is left uncancelled.
                    ShowNotification("No WhatsApp", "Selected WhatsApp Application Is Not Installed On This Device.", Notification_Id + 1,true);
                }
            }
            else if (intent.Action.Equals("IMAGE_CONFIRMATION_NO"))
            {
                int Notification_Id = intent.GetIntExtra("NotificationId", 0);
                mgr.Cancel(Notification_Id);
            }
            else if (intent.Action.Equals("OPEN_WHATSAPP"))
            {
                int Notification_Id = intent.GetIntExtra("NotificationId", 0);
                var Number = intent.GetStringExtra("Number");
                // The number goes into the phone query parameter exactly as received, including
                // any '+'.
                String Url = String.Format("https://api.whatsapp.com/send?phone={0}", Number);
                Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Url));
                i.AddFlags(ActivityFlags.NewTask);
                CurrentContext.StartActivity(i);
                mgr.Cancel(Notification_Id);
            }

            // Sent after every handled or unhandled action except a successful share, to collapse
            // the notification shade.
            var it = new Intent(Intent.ActionCloseSystemDialogs);
            CurrentContext.SendBroadcast(it);
        }
        /// <summary>
        /// Returns true only when the first row of SETTINGS has NOTIFICATION equal to 1; an empty
        /// table yields false. The cursor is closed on both paths.
        /// </summary>
        bool IsNotificationOnForMessage
        {
            get
            {
                ICursor cursor = App.SmartDatabse.Sqldb.RawQuery("SELECT NOTIFICATION FROM SETTINGS", null);
                cursor.MoveToFirst();

                if (cursor.Count>0)
                {
                    if (cursor.GetInt(0) == 1)
                    {
                        cursor.Close();
                        return true;
                    }
                }
                cursor.Close();
                return false;
            }
        }
        /// <summary>
        /// Type is the activity opened when the notification is tapped and defaults to
        /// SplashActivity.
        /// </summary>
        void ShowNotification(string Heading, string Message, int NotificationId = 0, Boolean Force = false, System.Type Type = null)
        {
            if (!IsNotificationOnForMessage && !Force)
                return;
            if (Type == null)
                Type = typeof(SplashActivity);
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                var resultIntent = new Intent(CurrentContext, Type);

                // Request code 0 and flags 0 are used on both branches.
                var resultPendingIntent = PendingIntent.GetActivity(CurrentContext, 0, resultIntent, 0);
                // Creating a channel with an existing id leaves that channel in place, so this
                // runs safely on every call.
                NotificationChannel Channel = new NotificationChannel(NotificationChannelId, NotificationChannelName, Android.App.NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public,
                };
                Android.Support.V4.App.NotificationManagerCompat Manager = Android.Support.V4.App.NotificationManagerCompat.From(CurrentContext);
                ((NotificationManager)CurrentContext.GetSystemService(Context.NotificationService)).CreateNotificationChannel(Channel);
                Android.Graphics.Bitmap Icon = Android.Graphics.BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Mipmap.icon);

                var summaryNotification =
                new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, Channel.Id)
                    .SetContentTitle("Smart SMS")
                    .SetContentText("Notifications")
                    .SetSmallIcon(Resource.Drawable.SmartBlack)
                    .SetGroupSummary(true)
                    .SetGroup(NotificationChannelGroupKey)
                    .SetStyle(new Android.Support.V4.App.NotificationCompat.InboxStyle())// Box Style Is Used for make grouping 
                    .SetContentIntent(resultPendingIntent);
                var builder = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, Channel.Id)
                    .SetOngoing(false)
                    .SetSmallIcon(Resource.Drawable.SmartBlack)
                    .SetLargeIcon(Icon)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetPriority((int)Channel.Importance)
                    .SetGroup(NotificationChannelGroupKey)
                    .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle())
                    .SetContentIntent(resultPendingIntent)
                    .SetColor(Android.Support.V4.Content.ContextCompat.GetColor(CurrentContext, Resource.Color.active_button));
                // The summary always uses id 100, so a caller passing NotificationId 100 would
                // replace the summary with the message.
                Manager.Notify(100, summaryNotification.Build()); //ID OF SUMMARY NOTIFICATION SHOULD BE PROVIDED
                Manager.Notify(NotificationId, builder.Build());
            }
            else
            {
                Android.Graphics.Bitmap Icon = Android.Graphics.BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Mipmap.icon);
                var resultIntent = new Intent(CurrentContext, Type);

                var resultPendingIntent = PendingIntent.GetActivity(CurrentContext, 0, resultIntent, 0);
                Notification notificationv7;
                // Before O there is no channel and no summary; BigText lets the full message
                // expand.
                notificationv7 = new Android.Support.V4.App.NotificationCompat.Builder(CurrentContext, NotificationChannelName)
           .SetContentTitle(Heading)
           .SetContentText(Message)
           .SetSmallIcon(Resource.Drawable.SmartBlack)
           .SetLargeIcon(Icon)
           .SetContentIntent(resultPendingIntent)
           .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(Message))
           .SetGroup(NotificationChannelGroupKey)
           .Build();
                var manager = (Android.App.NotificationManager)CurrentContext.GetSystemService(Android.Content.Context.NotificationService);
                manager.Notify(NotificationId, notificationv7);
            }
        }
    }
}
