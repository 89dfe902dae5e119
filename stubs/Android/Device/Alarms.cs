// Stand-in for the phone's alarm service: alarms wait on the device and fire when its clock (real time plus the
// offset the device is moved by) reaches them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;

namespace Android
{
    public static partial class Device
    {
        public partial class Alarm
        {
            public AlarmType Type;
            /// <summary>When it fires, in the clock of its type (epoch or since-boot milliseconds).</summary>
            public long TriggerAtMillis;
            public long IntervalMillis;
            public PendingIntent Operation;

            public bool IsElapsed => Type == AlarmType.ElapsedRealtime || Type == AlarmType.ElapsedRealtimeWakeup;

            public DateTime FiresAt => IsElapsed ? (BootTime + TimeSpan.FromMilliseconds(TriggerAtMillis)).ToLocalTime()
                : DateTime.UnixEpoch.AddMilliseconds(TriggerAtMillis).ToLocalTime();

            public override string ToString() => FiresAt.ToString("yyyy-MM-dd HH:mm:ss") + (IntervalMillis > 0 ? " every " + IntervalMillis / 1000 + "s " : " ") + Operation.Intent;
        }

        static readonly List<Alarm> alarms = new List<Alarm>();
        static Timer alarmTimer;

        /// <summary>The alarms set, soonest first.</summary>
        public static List<Alarm> Alarms
        {
            get { lock (alarms) return alarms.OrderBy(a => a.FiresAt).ToList(); }
        }

        /// <summary>Sets an alarm; one with an equal PendingIntent is replaced.</summary>
        internal static void SetAlarm(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            lock (alarms)
            {
                alarms.RemoveAll(a => a.Operation == operation);
                alarms.Add(new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, IntervalMillis = intervalMillis, Operation = operation });
                if (alarmTimer == null)
                {
                    alarmTimer = new Timer(_ => FireDueAlarms(), null, 1000, 1000);
                    ClockMoved += FireDueAlarms;
                }
            }
        }

        internal static void CancelAlarm(PendingIntent operation)
        {
            lock (alarms) alarms.RemoveAll(a => a.Operation == operation);
        }

        /// <summary>Sends the PendingIntent of every alarm that is due; repeating ones move on by their interval.</summary>
        public static void FireDueAlarms()
        {
            var due = new List<PendingIntent>();
            lock (alarms)
            {
                long now = CurrentTimeMillis, sinceBoot = ElapsedRealtime;
                foreach (var alarm in alarms.ToList())
                {
                    long clock = alarm.IsElapsed ? sinceBoot : now;
                    if (alarm.TriggerAtMillis > clock)
                        continue;
                    due.Add(alarm.Operation);
                    if (alarm.IntervalMillis > 0)
                    {
                        long missed = (clock - alarm.TriggerAtMillis) / alarm.IntervalMillis + 1;
                        alarm.TriggerAtMillis += missed * alarm.IntervalMillis;
                    }
                    else
                        alarms.Remove(alarm);
                }
            }
            foreach (var operation in due)
            {
                Logger?.Invoke("alarm: " + operation.Intent);
                try { operation.Send(); }
                catch (PendingIntent.CanceledException) { }
                catch (Exception e) { ReportUncaught(e); }
            }
        }
    }
}
