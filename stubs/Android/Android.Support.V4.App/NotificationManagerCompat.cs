// Stand-in for the support library's Android.Support.V4.App.NotificationManagerCompat: posts and cancels through the
// device's notification manager.
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public sealed partial class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(Context context)
        {
            manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

        public void Notify(int id, Notification notification) => manager.Notify(id, notification);
    }
}
