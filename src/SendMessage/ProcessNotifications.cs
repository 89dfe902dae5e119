/*
 * Posts one heads-up notification with a heading and a message, which opens an activity when
 * tapped. The caller builds the object with a context and then calls ShowNotification. From
 * Android O it first registers a high-importance channel and then notifies; on earlier versions it
 * posts straight through the compat builder. Both paths decode the same large logo and open the
 * caller's activity type, or SplashActivity when none is given.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using System;

namespace Smart_SMS.SendMessage
{
    public class ProcessNotifications
    {
        /// <summary>
        /// Context used for the intents, resources, colour lookup and the notification service; it
        /// is held for the object's lifetime.
        /// </summary>
        readonly Context CurrentContext;
        readonly int NotificationId;
        readonly string NotificationChannelId = "evroren";
        readonly string NotificationChannelName = "evroren.smartsms";
        readonly string NotificationChannelGroupKey = "evroren.smartsms.groups";
        public ProcessNotifications(Context CurrentContext, int NotificationId)
        {
            this.CurrentContext = CurrentContext;
            this.NotificationId = NotificationId;
        }

        /// <summary>
        /// The NotificationId argument, which defaults to 0, is the id passed to Notify, so two
        /// calls with the same id replace one notification rather than stacking.
        /// </summary>
        public void ShowNotification(string Heading, string Message, int NotificationId = 0, Type Type = null)
        {
            if (Type == null)
                Type = typeof(SplashActivity);

            // Channels exist only from API 26 (O); registering the same channel id on every call
            // does not create a second channel.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Intent Intent = new Intent(CurrentContext, Type);
                // Request code 0 with no flags means an intent for the same activity matches an
                // existing PendingIntent, which is then returned instead of a new one.
                PendingIntent Pending = PendingIntent.GetActivity(CurrentContext, 0, Intent, 0);

                NotificationChannel NotificationChannel = new NotificationChannel(NotificationChannelId, NotificationChannelName, NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public
                };
                NotificationManager Manager = (NotificationManager)CurrentContext.GetSystemService(Context.NotificationService);
                Manager.CreateNotificationChannel(NotificationChannel);
                var Builder = new NotificationCompat.Builder(CurrentContext, NotificationChannelId);


                Bitmap LargeImageView = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.logo);
                Notification Notification = Builder
                    .SetOngoing(false)
                    .SetSmallIcon(Resource.Drawable.NotificationNewLogo)
                    .SetLargeIcon(LargeImageView)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetPriority((int)NotificationImportance.High)
                    .SetContentIntent(Pending)
                    .SetAutoCancel(true)
                    .SetStyle(new NotificationCompat.BigTextStyle())
                    .SetGroup(NotificationChannelGroupKey)
                    .SetColor(ContextCompat.GetColor(CurrentContext, Resource.Color.wpColorPrimaryDark))
                    .Build();

                Manager.Notify(NotificationId, Notification);
            }
            else
            {
                Bitmap LargeImageView = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.logo);
                Intent GenIntent = new Intent(CurrentContext, Type);
                PendingIntent GenPendingIntent = PendingIntent.GetActivity(CurrentContext, 0, GenIntent, 0);

                // Before O the builder's channel argument is ignored by the platform. This branch
                // sets no priority, auto-cancel or group, and its BigTextStyle carries the full
                // Message so long text can expand.
                Notification Notify = new NotificationCompat.Builder(CurrentContext, NotificationChannelName)
                    .SetContentTitle(Heading)
                    .SetContentText(Message)
                    .SetSmallIcon(Resource.Drawable.NotificationNewLogo)
                    .SetLargeIcon(LargeImageView)
                    .SetContentIntent(GenPendingIntent)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(Message))
                    .Build();

                NotificationManager Manager = (NotificationManager)CurrentContext.GetSystemService(Context.NotificationService);
                Manager.Notify(NotificationId, Notify);
            }
        }
    }
}
