/*
 * Watches the clipboard and, when the copied text ends up 13 characters long after normalizing,
 * posts a notification offering to start a WhatsApp chat. OnPrimaryClipChanged removes spaces and
 * turns 10-character local text, optionally with a leading 0, into "+91" form. It also builds a
 * spaced copy of the number for display. OpenWhatsAppConfirmation puts the number into an
 * OPEN_WHATSAPP broadcast aimed at this app's package and registers the receiver. It then posts
 * the notification through a channel on Android O and later, or directly on older releases.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Java.Lang;
using System;

namespace Smart_SMS.CallDetector
{
    public class ClipboardListener : Java.Lang.Object, ClipboardManager.IOnPrimaryClipChangedListener
    {
        /// <summary>
        /// On Android O and later these are the id and name of the channel that gets created. The
        /// older path passes the name as the builder's channel id.
        /// </summary>
        private readonly string NotificationChannelId = "com.example";
        private readonly string NotificationChannelName = "com.example.smartsms";

        public void OnPrimaryClipChanged()
        {
            ClipboardManager clipboard = Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService) as ClipboardManager;

            // Only the first clip item is read; further items in the same clip are ignored.
            // A cleared clipboard has no clip, and an item that is not text (a URI, an image) has no text.
            if (clipboard.PrimaryClip?.ItemCount > 0)
            {
                string CopiedText = clipboard.PrimaryClip.GetItemAt(0).Text?.ToString() ?? "";
                string CopiedNumber = "";

                // With a leading "+", spaces are the only change. For example, "+91 98765 43210"
                // becomes "+919876543210" (13 characters). The two inserts rebuild the display
                // form: at index 3 this gives "+91 9876543210", then at index 9 "+91 98765 43210".
                if (CopiedText.StartsWith("+"))
                {
                    CopiedText = CopiedText.Replace(" ", "");
                    if (CopiedText.Length == 13)
                    {
                        CopiedNumber = CopiedText.Insert(3, " ");
                        CopiedNumber = CopiedNumber.Insert(9, " ");
                    }
                }
                else if (CopiedText.StartsWith("0"))
                {
                    CopiedText = CopiedText.Replace(" ", "");
                    // Drops the leading zero after spaces are gone, so "0 98765 43210" becomes
                    // "9876543210". A bare "0" becomes an empty string.
                    CopiedText = CopiedText.Substring(1, CopiedText.Length - 1);
                    if (CopiedText.Length == 10)
                    {
                        CopiedNumber = "+91" + CopiedText;
                        CopiedText = CopiedNumber;

                        CopiedNumber = CopiedText.Insert(3, " ");
                        CopiedNumber = CopiedNumber.Insert(9, " ");
                    }
                }
                else
                {
                    // Only the length is checked here, not whether the characters are digits. Any
                    // 10-character text gains the +91 prefix.
                    CopiedText = CopiedText.Replace(" ", "");
                    if (CopiedText.Length == 10)
                    {
                        CopiedNumber = "+91" + CopiedText;
                        CopiedText = CopiedNumber;

                        CopiedNumber = CopiedText.Insert(3, " ");
                        CopiedNumber = CopiedNumber.Insert(9, " ");
                    }
                }

                // The 13-character length is the only gate. CopiedText, without spaces, becomes
                // the number sent with the broadcast, and CopiedNumber, with spaces, becomes the
                // text shown.
                if (CopiedText.Length == 13)
                    OpenWhatsAppConfirmation("Start Chat in WhatsApp", CopiedNumber, CopiedText, App.NotificationId);
            }
        }

        /// <summary>
        /// Heading and SubHeading become the notification text. Number and NotificationId travel as
        /// extras on the broadcast that fires when the notification is tapped.
        /// </summary>
        private void OpenWhatsAppConfirmation(string Heading, string SubHeading, string Number, int NotificationId = 0)
        {
            Intent GoWhatsApp = new Intent();
            GoWhatsApp.SetAction("OPEN_WHATSAPP");
            GoWhatsApp.SetPackage(Android.App.Application.Context.PackageName);
            GoWhatsApp.PutExtra("Number", Number);
            GoWhatsApp.PutExtra("NotificationId", NotificationId);
            // With UpdateCurrent, a later pending intent using the same request code and action
            // replaces the extras of the earlier one, so only the newest number is delivered.
            var pendingIntentForSend = PendingIntent.GetBroadcast(Android.App.Application.Context, App.NotificationId, GoWhatsApp, PendingIntentFlags.UpdateCurrent);

            // The receiver is registered once in the app's process, for this app's own broadcast only.
            App.RegisterReceiver(Android.App.Application.Context, new AllowImages(), "OPEN_WHATSAPP");

            var alarmUri = Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification);

            // Notification channels exist only from Android O. The channel is created on every
            // call, just before notifying.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                NotificationChannel NotifyChannel = new NotificationChannel(NotificationChannelId, NotificationChannelName, NotificationImportance.High)
                {
                    LockscreenVisibility = NotificationVisibility.Public
                };
                NotificationManagerCompat notificationMgr = NotificationManagerCompat.From(Android.App.Application.Context);
                ((NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService)).CreateNotificationChannel(NotifyChannel);

                Android.Graphics.Bitmap icon = Android.Graphics.BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.logo_dialer);
                // The vibrate pattern waits one second, then vibrates for one second.
                NotificationCompat.Builder builder = new NotificationCompat.Builder(Android.App.Application.Context, NotifyChannel.Id)
                    .SetOngoing(false)
                    .SetSmallIcon(Resource.Drawable.ic_whatsapp)
                    .SetLargeIcon(icon)
                    .SetContentTitle(Heading)
                    .SetContentText(SubHeading)
                    .SetPriority((int)NotificationImportance.High)
                    .SetSound(alarmUri)
                    .SetVibrate(new long[] { 1000, 1000 })
                    .SetContentIntent(pendingIntentForSend)
                    .SetColor(Android.Support.V4.Content.ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.red));


                notificationMgr.Notify(NotificationId, builder.Build());
            }
            else
            {
                // The pre-O path creates no channel and sets neither priority nor color.
                Android.Graphics.Bitmap AppIcon = Android.Graphics.BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.logo_dialer);

                Android.App.Notification notification = new NotificationCompat.Builder(Android.App.Application.Context, NotificationChannelName)
                                          .SetContentTitle(Heading)
                                          .SetContentText(SubHeading)
                                          .SetSmallIcon(Resource.Drawable.ic_whatsapp)
                                          .SetLargeIcon(AppIcon)
                                          .SetContentIntent(pendingIntentForSend)
                                          .SetSound(alarmUri)
                                          .SetVibrate(new long[] { 1000, 1000 })
                                          .Build();

                Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
                notificationManager.Notify(NotificationId, notification);
            }

        }
    }
}
