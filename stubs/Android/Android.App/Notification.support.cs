// Stand-in for Mono.Android's Android.App.Notification: the sound, vibration and alert-once settings NotificationCompat sets.
namespace Android.App
{
    public partial class Notification
    {
        public Android.Net.Uri Sound { get; set; }
        public long[] Vibrate { get; set; }
        public bool OnlyAlertOnce { get; set; }
    }
}
