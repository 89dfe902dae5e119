// Stand-in for Xamarin.Firebase.Messaging: the app's messaging service (data messages and new tokens, handled on a
// worker thread, one at a time), the message, and topic subscriptions, which the device records.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    public partial class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(Bundle extras)
        {
            var data = new Dictionary<string, string>();
            if (extras != null)
                foreach (var key in extras.KeySet())
                {
                    if (key.StartsWith("google.") || key.StartsWith("gcm.") || key == "from" || key == "message_type" || key == "collapse_key")
                        continue;
                    data[key] = extras.GetValue(key)?.ToString();
                }
            Data = data;
        }

        /// <summary>The message's data payload.</summary>
        public IDictionary<string, string> Data { get; }
    }

    public partial class FirebaseMessagingService : Service
    {
        readonly object queue = new object();
        int pending;

        public sealed override IBinder OnBind(Intent intent) => null;

        /// <summary>Takes the message (or new token) the device sends, handles it on a worker thread, and stops once
        /// nothing more is waiting.</summary>
        public sealed override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (queue) pending++;
            Android.Device.BeginWork();
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    lock (queue)
                    {
                        if (intent?.Action == "com.google.firebase.messaging.NEW_TOKEN")
                            OnNewToken(intent.GetStringExtra("token"));
                        else if (intent?.Action == Android.Device.FirebaseMessagingEvent)
                            OnMessageReceived(new RemoteMessage(intent.Extras));
                    }
                }
                catch (System.Exception e)
                {
                    Android.Device.ReportUncaught(e);
                }
                finally
                {
                    bool last;
                    lock (queue) last = --pending == 0;
                    if (last)
                        Android.Device.Post(StopSelf);
                    Android.Device.EndWork();
                }
            });
            return StartCommandResult.NotSticky;
        }

        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string token) { }
    }

    public partial class FirebaseMessaging : Java.Lang.Object
    {
        static readonly Regex TopicName = new Regex("^[a-zA-Z0-9-_.~%]{1,900}$");

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task SubscribeToTopic(string topic)
        {
            if (topic != null && topic.StartsWith("/topics/"))
                topic = topic.Substring("/topics/".Length);
            if (topic == null || !TopicName.IsMatch(topic))
                throw new Java.Lang.IllegalArgumentException("Invalid topic name: " + topic + " does not match the allowed format [a-zA-Z0-9-_.~%]{1,900}");
            Android.Device.SubscribeTopic(topic);
            // The returned task is already complete once the device records the topic, and
            // recording never fails here; Firebase's own task completes only after the
            // subscription reaches its servers, and it can fail.
            return Android.Gms.Tasks.Task.FromResult(null);
        }
    }
}
