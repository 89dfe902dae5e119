// Stand-in for the phone's notification shade: the notifications the app posts, their channels, tapping them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android
{
    public static partial class Device
    {
        public partial class PostedNotification
        {
            public string Tag;
            public int Id;
            public Notification Notification;
            public override string ToString() => "#" + Id + " " + Notification;
        }

        static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        static readonly List<PostedNotification> shade = new List<PostedNotification>();

        /// <summary>The notifications in the shade, oldest first.</summary>
        public static List<PostedNotification> Notifications
        {
            get { lock (shade) return new List<PostedNotification>(shade); }
        }

        public static List<NotificationChannel> Channels
        {
            get { lock (channels) return channels.Values.ToList(); }
        }

        internal static void CreateChannel(NotificationChannel channel)
        {
            lock (channels)
                if (!channels.ContainsKey(channel.Id))
                    channels[channel.Id] = channel;
        }

        internal static NotificationChannel ChannelOf(string id)
        {
            lock (channels) return id != null && channels.TryGetValue(id, out var channel) ? channel : null;
        }

        /// <summary>Posts (or replaces, by tag and id) a notification, and records it; on SDK 26+ one on a channel that
        /// was never created is dropped, as Android does.</summary>
        internal static void PostNotification(string tag, int id, Notification notification)
        {
            if (SdkLevel >= 26 && ChannelOf(notification.ChannelId) == null)
            {
                Logger?.Invoke("W/NotificationService: No Channel found for pkg=" + PackageName + ", channelId=" + notification.ChannelId + ", id=" + id);
                return;
            }
            var posted = new PostedNotification { Tag = tag, Id = id, Notification = notification };
            lock (shade)
            {
                shade.RemoveAll(n => n.Id == id && n.Tag == tag);
                shade.Add(posted);
            }
            AddRecord("notification", notification.ToString(), posted);
        }

        internal static void CancelNotification(string tag, int id)
        {
            lock (shade) shade.RemoveAll(n => n.Id == id && n.Tag == tag);
        }

        internal static void CancelAllNotifications()
        {
            lock (shade) shade.Clear();
        }

        static PostedNotification FindNotification(int id)
        {
            lock (shade) return shade.LastOrDefault(n => n.Id == id);
        }

        /// <summary>The user taps a notification (its content intent is sent; auto-cancel ones go), or one of its
        /// actions by title.</summary>
        public static void TapNotification(int id, string action = null)
        {
            var posted = FindNotification(id) ?? throw new ArgumentException("No notification " + id);
            var notification = posted.Notification;
            if (action == null)
            {
                if (notification.AutoCancel)
                    CancelNotification(posted.Tag, posted.Id);
                notification.ContentIntent?.Send();
            }
            else
            {
                var chosen = notification.Actions.FirstOrDefault(a => string.Equals(a.Title, action, StringComparison.OrdinalIgnoreCase))
                             ?? throw new ArgumentException("Notification " + id + " has no action " + action);
                chosen.ActionIntent?.Send();
            }
            WaitIdle();
        }

        /// <summary>The user swipes a notification away: it goes and its delete intent is sent.</summary>
        public static void DismissNotification(int id)
        {
            var posted = FindNotification(id) ?? throw new ArgumentException("No notification " + id);
            if (posted.Notification.Ongoing)
                return;
            CancelNotification(posted.Tag, posted.Id);
            posted.Notification.DeleteIntent?.Send();
            WaitIdle();
        }
    }
}
