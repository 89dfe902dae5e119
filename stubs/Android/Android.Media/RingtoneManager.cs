// Stand-in for Mono.Android's Android.Media.RingtoneManager: the phone's default sounds, as the settings Uris Android
// gives.
using System;

namespace Android.Media
{
    [Flags]
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
        All = 7,
    }

    public partial class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            switch (type)
            {
                case RingtoneType.Ringtone: return Android.Net.Uri.Parse("content://settings/system/ringtone");
                case RingtoneType.Notification: return Android.Net.Uri.Parse("content://settings/system/notification_sound");
                case RingtoneType.Alarm: return Android.Net.Uri.Parse("content://settings/system/alarm_alert");
            }
            return null;
        }
    }
}
