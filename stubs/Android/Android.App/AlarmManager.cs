// Stand-in for Mono.Android's Android.App.AlarmManager: alarms kept on the device and fired when its clock reaches
// them (see Device.Alarms).
using System;

namespace Android.App
{
    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    public partial class AlarmManager : Java.Lang.Object
    {
        public const long IntervalFifteenMinutes = 15 * 60 * 1000L;

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(type, triggerAtMillis, 0, operation);

        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Device.SetAlarm(type, triggerAtMillis, intervalMillis, operation);

        public void Cancel(PendingIntent operation) => Device.CancelAlarm(operation);
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly bool alarmServiceRegistered = RegisterSystemService(AlarmService, c => new Android.App.AlarmManager());
    }
}
