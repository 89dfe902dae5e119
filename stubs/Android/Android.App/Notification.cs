// Stand-in for Mono.Android's Android.App.Notification, NotificationChannel and NotificationManager: notifications are
// posted to the device, which records them (kind "notification") and lets them be tapped (see Device.Notifications).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1,
    }

    public partial class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        /// <summary>The longer text a big-text style shows; the lines of an inbox style.</summary>
        public string BigText { get; set; }
        public List<string> Lines { get; } = new List<string>();
        public string SummaryText { get; set; }
        public int SmallIcon { get; set; }
        public Android.Graphics.Bitmap LargeIcon { get; set; }
        public Android.Graphics.Bitmap Picture { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public PendingIntent DeleteIntent { get; set; }
        public bool Ongoing { get; set; }
        public bool AutoCancel { get; set; }
        public int Priority { get; set; }
        public int Color { get; set; }
        public string Group { get; set; }
        public bool GroupSummary { get; set; }
        public long When { get; set; } = Device.CurrentTimeMillis;
        public List<Action> Actions { get; } = new List<Action>();

        /// <summary>
        /// This text is the title, the content text, the big text when it differs, and the action
        /// titles. Android's ToString lists fields such as the channel and flags instead of any of
        /// these texts.
        /// </summary>
        public override string ToString()
        {
            string text = ContentTitle + ": " + ContentText;
            if (!string.IsNullOrEmpty(BigText) && BigText != ContentText)
                text += " [" + BigText + "]";
            if (Actions.Count > 0)
                text += " {" + string.Join(", ", Actions.ConvertAll(a => a.Title)) + "}";
            return text;
        }

        public partial class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    public sealed partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        /// <summary>
        /// It starts at Private here (0), while Android's channel starts with no lockscreen
        /// override.
        /// </summary>
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public void CreateNotificationChannel(NotificationChannel channel) => Device.CreateChannel(channel);

        public void Notify(int id, Notification notification) => Device.PostNotification(null, id, notification);

        public void Notify(string tag, int id, Notification notification) => Device.PostNotification(tag, id, notification);

        public void Cancel(int id) => Device.CancelNotification(null, id);

        public void Cancel(string tag, int id) => Device.CancelNotification(tag, id);

        public void CancelAll() => Device.CancelAllNotifications();
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly bool notificationServiceRegistered = RegisterSystemService(NotificationService, c => Android.App.NotificationManager.Instance);
    }
}
