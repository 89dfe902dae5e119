// Stand-in for the support library's Android.Support.V4.App.NotificationCompat: its Builder and styles build an
// Android.App.Notification, which the device posts and records.
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Support.V4.App
{
    public partial class NotificationCompat : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly Notification notification;
            Style style;

            public Builder(Context context, string channelId)
            {
                this.context = context;
                notification = new Notification { ChannelId = channelId };
            }

            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }

            public Builder SetContentText(string text) { notification.ContentText = text; return this; }

            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }

            public Builder SetLargeIcon(Bitmap icon) { notification.LargeIcon = icon; return this; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }

            public Builder SetDeleteIntent(PendingIntent intent) { notification.DeleteIntent = intent; return this; }

            public Builder SetOngoing(bool ongoing) { notification.Ongoing = ongoing; return this; }

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }

            public Builder SetPriority(int priority) { notification.Priority = priority; return this; }

            public Builder SetColor(int argb) { notification.Color = argb; return this; }

            public Builder SetGroup(string groupKey) { notification.Group = groupKey; return this; }

            public Builder SetGroupSummary(bool isGroupSummary) { notification.GroupSummary = isGroupSummary; return this; }

            public Builder SetSound(Android.Net.Uri sound) { notification.Sound = sound; return this; }

            public Builder SetVibrate(long[] pattern) { notification.Vibrate = pattern; return this; }

            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) { notification.OnlyAlertOnce = onlyAlertOnce; return this; }

            /// <summary>The builder keeps one style: a later call replaces the earlier one.</summary>
            public Builder SetStyle(Style style)
            {
                this.style = style;
                return this;
            }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                notification.Actions.Add(new Notification.Action(icon, title, intent));
                return this;
            }

            public Notification Build()
            {
                // The time is stamped when Build runs, unlike the support library, whose Builder
                // stamps it once when it is constructed.
                var built = new Notification
                {
                    ChannelId = notification.ChannelId,
                    ContentTitle = notification.ContentTitle,
                    ContentText = notification.ContentText,
                    SmallIcon = notification.SmallIcon,
                    LargeIcon = notification.LargeIcon,
                    ContentIntent = notification.ContentIntent,
                    DeleteIntent = notification.DeleteIntent,
                    Ongoing = notification.Ongoing,
                    AutoCancel = notification.AutoCancel,
                    Priority = notification.Priority,
                    Color = notification.Color,
                    Group = notification.Group,
                    GroupSummary = notification.GroupSummary,
                    Sound = notification.Sound,
                    Vibrate = notification.Vibrate,
                    OnlyAlertOnce = notification.OnlyAlertOnce,
                    When = Device.CurrentTimeMillis,
                };
                built.Actions.AddRange(notification.Actions);
                style?.Apply(built);
                return built;
            }
        }

        public abstract partial class Style : Java.Lang.Object
        {
            protected string SummaryTextValue;

            internal virtual void Apply(Notification notification)
            {
                if (SummaryTextValue != null)
                    notification.SummaryText = SummaryTextValue;
            }
        }

        public partial class BigTextStyle : Style
        {
            string bigText;

            public BigTextStyle() { }

            public BigTextStyle BigText(string text) { bigText = text; return this; }

            public BigTextStyle SetSummaryText(string text) { SummaryTextValue = text; return this; }

            internal override void Apply(Notification notification)
            {
                base.Apply(notification);
                notification.BigText = bigText;
            }
        }

        public partial class BigPictureStyle : Style
        {
            Bitmap picture;

            public BigPictureStyle() { }

            public BigPictureStyle BigPicture(Bitmap picture) { this.picture = picture; return this; }

            internal override void Apply(Notification notification)
            {
                base.Apply(notification);
                notification.Picture = picture;
            }
        }

        public partial class InboxStyle : Style
        {
            public InboxStyle() { }
        }
    }
}
