/*
 * Restores scheduled alarms and the persistent service after a boot broadcast, but only when
 * App.ConfigurePath is true. ReactivateAlarm opens a fresh database, takes the items from
 * GetScheduledList(0) and calls ResetAlarm for each one. It then starts or stops PersistService
 * according to the stored IsSmartServiceRunning flag. ResetAlarm rebuilds each item's broadcast to
 * SMSSchedulerReceiver and sets a wake-up alarm for its stored local date and time.
 */
using Android.App;
using Android.Content;
using Smart_SMS.Database;
using Smart_SMS.Scheduled;
using System;
using System.Collections.Generic;

namespace evroren.smartsms
{
    public class BootUpReceiver : BroadcastReceiver
    {
        //-------------Variables, Initializers, Constructors ................BEGIN
        private Context CurrentContext;
        //-------------Variables, Initializers, Constructors ................END

        public override void OnReceive(Context context, Intent intent)
        {
            // Kept so that the two helper methods can use the broadcast's context.
            CurrentContext = context;
            Smart_SMS.App.ProcessLog("Boot Broadcast Recieved : " + intent.Action + " " + System.DateTime.Now);
            // When ConfigurePath is false, nothing happens beyond the log line.
            if (Smart_SMS.App.ConfigurePath)
                ReactivateAlarm();
        }

        public void ReactivateAlarm()
        {
            try
            {
                // A new SmartDatabase replaces any instance the process already held.
                Smart_SMS.App.SmartDatabse = new SmartDatabase(CurrentContext);
                List<ScheduleItemParam> ScheduledList = Smart_SMS.App.SmartDatabse.GetScheduledList(0);

                if (ScheduledList.Count > 0)
                {
                    foreach (ScheduleItemParam Item in ScheduledList)
                    {
                        ResetAlarm(Item.ScheduleTime, Item.ScheduleDate, Item.ScheduleId);
                    }
                }

                // A stored flag that is off actively stops the service rather than just leaving it
                // alone.
                if (Smart_SMS.App.SmartDatabse.IsSmartServiceRunning)
                {
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                        CurrentContext.StartForegroundService(new Intent(CurrentContext, typeof(PersistService)));
                    else
                        CurrentContext.StartService(new Intent(CurrentContext, typeof(PersistService)));
                }
                else
                    CurrentContext.StopService(new Intent(CurrentContext, typeof(PersistService)));
            }
            catch (Exception Ex)
            {
                Smart_SMS.App.ProcessLog("Error Recieved In ReactivateAlarm Function : " + Ex.Message);
                Smart_SMS.App.ProcessLog("SqldbError : " + Smart_SMS.App.SmartDatabse.SqldbMessage);
            }
        }


        public void ResetAlarm(string Time, string Date, string ScheduleId)
        {
            try
            {
                var AppSmartTime = Time;
                var AppSmartDate = Date;

                Intent AlarmIntent = new Intent(CurrentContext, typeof(SMSSchedulerReceiver));
                AlarmIntent.PutExtra("SCHEDULE_ID", ScheduleId);
                AlarmManager AppSmartAlarmManager = (AlarmManager)CurrentContext.GetSystemService(Context.AlarmService);
                // The schedule id, parsed as an int, is the request code, so each item has its own
                // PendingIntent, and UpdateCurrent refreshes its SCHEDULE_ID extra. A non-numeric
                // id throws, and the catch below logs it.
                PendingIntent _pendingIntent = PendingIntent.GetBroadcast(CurrentContext, Convert.ToInt32(ScheduleId), AlarmIntent, PendingIntentFlags.UpdateCurrent);

                Java.Util.Calendar calendar = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);

                // Time must be "HH:mm..." and date "yyyy-MM-dd". For example, "18:30" gives hour
                // 18 and minute 30, and the date's middle part is reduced by 1 because Calendar
                // months start at 0.
                string[] time = AppSmartTime.Split(':');
                string[] date = AppSmartDate.Split('-');

                int day = Convert.ToInt16(date[2]);
                int month = Convert.ToInt16(date[1]) - 1;
                int year = Convert.ToInt16(date[0]);

                calendar.Set(Java.Util.CalendarField.DayOfMonth, day);
                calendar.Set(Java.Util.CalendarField.Month, month);
                calendar.Set(Java.Util.CalendarField.Year, year);
                calendar.Set(Java.Util.CalendarField.HourOfDay, Convert.ToInt16(time[0]));
                calendar.Set(Java.Util.CalendarField.Minute, Convert.ToInt16(time[1]));
                // Seconds and milliseconds are cleared so the alarm fires at the start of the
                // minute.
                calendar.Set(Java.Util.CalendarField.Second, 0);
                calendar.Set(Java.Util.CalendarField.Millisecond, 0);

                var selectAlarm = calendar.TimeInMillis;
                // RtcWakeup uses wall-clock time and wakes the device. A time that has already
                // passed makes the alarm fire right away.
                AppSmartAlarmManager.Set(AlarmType.RtcWakeup, selectAlarm, _pendingIntent);
            }
            catch (Exception Ex)
            {
                Smart_SMS.App.ProcessLog("Error Recieved In ResetAlarm Function : " + Ex.Message);
            }
        }
    }
}
