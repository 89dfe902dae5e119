// Stand-in for Mono.Android's Java.Util.Calendar, CalendarField and TimeZone: a lenient Gregorian calendar on the
// phone's clock.
using System;

namespace Java.Util
{
    /// <summary>
    /// Keeps the fields as integers, months from zero as in Java, and rebuilds the time from them
    /// on each Get or TimeInMillis read, so out-of-range values roll over.
    /// </summary>
    public enum CalendarField
    {
        Era = 0,
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        Date = 5,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14,
    }

    public partial class TimeZone : Java.Lang.Object
    {
        TimeZone(TimeZoneInfo info) { Info = info; }

        internal TimeZoneInfo Info { get; }

        /// <summary>The phone's time zone.</summary>
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

        public string ID => Info.Id;
    }

    public partial class Calendar : Java.Lang.Object
    {
        readonly TimeZoneInfo zone;
        int year, month, day, hour, minute, second, millisecond;

        Calendar(TimeZoneInfo zone, DateTime utc)
        {
            this.zone = zone;
            Fill(utc);
        }

        /// <summary>A calendar at the phone's current time, in the zone.</summary>
        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone?.Info ?? TimeZoneInfo.Local, Android.Device.UtcNow);

        public static Calendar Instance => GetInstance(TimeZone.Default);

        void Fill(DateTime utc)
        {
            var local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), zone);
            year = local.Year;
            month = local.Month - 1;
            day = local.Day;
            hour = local.Hour;
            minute = local.Minute;
            second = local.Second;
            millisecond = local.Millisecond;
        }

        /// <summary>Sets a field; out-of-range values roll into the next fields when the time is read (lenient).</summary>
        public void Set(CalendarField field, int value)
        {
            switch (field)
            {
                case CalendarField.Year: year = value; break;
                case CalendarField.Month: month = value; break;
                case CalendarField.DayOfMonth: day = value; break;
                case CalendarField.HourOfDay: hour = value; break;
                case CalendarField.Minute: minute = value; break;
                case CalendarField.Second: second = value; break;
                case CalendarField.Millisecond: millisecond = value; break;
                // Era and unlisted fields throw here, whereas Java's Calendar accepts setting any
                // field it defines.
                default: throw new Java.Lang.IllegalArgumentException("Unsupported field " + field);
            }
        }

        public int Get(CalendarField field)
        {
            Fill(Utc);
            switch (field)
            {
                case CalendarField.Year: return year;
                case CalendarField.Month: return month;
                case CalendarField.DayOfMonth: return day;
                case CalendarField.HourOfDay: return hour;
                case CalendarField.Minute: return minute;
                case CalendarField.Second: return second;
                case CalendarField.Millisecond: return millisecond;
                case CalendarField.Era: return 1;
            }
            throw new Java.Lang.IllegalArgumentException("Unsupported field " + field);
        }

        DateTime Utc
        {
            get
            {
                // Results outside DateTime's years 1 to 9999 throw ArgumentOutOfRangeException
                // here, where Java's calendar still gives a time.
                var local = new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
                    .AddYears(year - 1).AddMonths(month).AddDays(day - 1)
                    .AddHours(hour).AddMinutes(minute).AddSeconds(second).AddMilliseconds(millisecond);
                if (zone.IsInvalidTime(local))
                    local = local.AddHours(1);
                return TimeZoneInfo.ConvertTimeToUtc(local, zone);
            }
        }

        /// <summary>Milliseconds since the epoch of the time the fields name.</summary>
        public long TimeInMillis
        {
            get => (long)(Utc - DateTime.UnixEpoch).TotalMilliseconds;
            set => Fill(DateTime.UnixEpoch.AddMilliseconds(value));
        }
    }
}
