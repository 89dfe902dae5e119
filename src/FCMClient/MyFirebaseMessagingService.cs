/*
 * Turns each incoming Firebase Cloud Messaging data payload into a local notification whose tap
 * opens SplashActivity. OnMessageReceived passes the message's Data dictionary to
 * SendNotification. SendNotification picks out title, image and body using the keys in
 * NoStringsAttach, and copies every pair into the launch intent as extras. When an image value is
 * present, Glide loads it synchronously and it is shown in a big-picture style; otherwise the body
 * is shown as big text. Both branches post under the shared NotificationId and ChannelId, so a
 * newer push replaces the one still on screen.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Com.Bumptech.Glide;
using Firebase.Messaging;
using Java.Util.Concurrent;
using Smart_SMS;
using System.Collections.Generic;
using static Smart_SMS.MainActivity;

namespace FCMClient
{
    /// <summary>
    /// The intent filter on the messaging event is how the platform routes pushes to this service.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage IMessage)
        {
            // Only the data payload is read here; any notification part of the message is not
            // used.
            SendNotification(IMessage.Data);
        }
        //.............. FUNCTIONS ..................
        public void SendNotification(IDictionary<string, string> IData)
        {            
            Intent intent = new Intent(this, typeof(SplashActivity)); 
            // With ClearTop, if SplashActivity is already in the task, the activities above it are
            // removed and it receives this intent.
            intent.AddFlags(ActivityFlags.ClearTop);
            // These are the defaults when a key is absent: the title reads "FCM Message", no image
            // selects the text branch, and the body is empty.
            string Title = "FCM Message";
            string Image = "";
            string Body = "";

            // Keys are compared exactly. A key that matches none of the three constants is still
            // forwarded as an extra; for example, a payload of title, body and one custom key
            // yields three extras.
            foreach (var key in IData.Keys)
            {
                if (key == NoStringsAttach.Title) Title = IData[key];
                if (key == NoStringsAttach.Image) Image = IData[key];
                if (key == NoStringsAttach.Body) Body = IData[key];

                intent.PutExtra(key, IData[key]);
                Log.Debug(key, IData[key]);
            }
            
            // The request code is the shared NotificationId, so UpdateCurrent puts each new push's
            // extras into the PendingIntent of that same slot; OneShot lets it fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, NotificationId, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            
            // IsNullOrEmpty treats an image value of "" the same as a missing one.
            if (!string.IsNullOrEmpty(Image))
            {
                //WithImage.............
                var futureTarget = Glide.With(Android.App.Application.Context).AsBitmap().Load(Image).Submit();
                // Get() blocks until Glide has fetched and decoded the image, which makes this
                // call synchronous on the messaging service's worker thread. An image that fails to
                // load leaves the notification without a picture.
                Bitmap bitmap = null;
                try
                {
                    bitmap = (Bitmap)futureTarget.Get();
                }
                catch (ExecutionException Ex)
                {
                    Log.Debug("MyFirebaseMessagingService", Ex.Message);
                }
                // SetAutoCancel removes the notification when it is tapped. SetOnlyAlertOnce keeps
                // an update to a notification that is still shown from sounding again.
                var notificationBuilder = new NotificationCompat.Builder(this, ChannelId)
                .SetSmallIcon(Resource.Drawable.BlissIcon)
                .SetColor(ContextCompat.GetColor(this,Resource.Color.colorPrimary))
                .SetContentTitle(Title)
                .SetContentText(Body)
                .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().SetSummaryText(Body))
                .SetLargeIcon(null)
                .SetStyle(new Android.Support.V4.App.NotificationCompat.BigPictureStyle().BigPicture(bitmap))
                .SetAutoCancel(true)
                .SetOnlyAlertOnce(true)
                .SetContentIntent(pendingIntent);
                var manager = NotificationManagerCompat.From(this);
                // The notification id matches the PendingIntent request code, so the shown
                // notification and its tap action refer to the same slot.
                manager.Notify(NotificationId, notificationBuilder.Build());
            }
            else
            {
                //WithText.............
                var notificationBuilder = new NotificationCompat.Builder(this, ChannelId)
                .SetSmallIcon(Resource.Drawable.BlissIcon)
                .SetColor(ContextCompat.GetColor(this,Resource.Color.colorPrimary))
                .SetContentTitle(Title)
                .SetContentText(Body)
                .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(Body))
                .SetAutoCancel(true)
                .SetOnlyAlertOnce(true)
                .SetContentIntent(pendingIntent);
                var manager = NotificationManagerCompat.From(this);                
                manager.Notify(NotificationId, notificationBuilder.Build());
            }
        }
    }
}
