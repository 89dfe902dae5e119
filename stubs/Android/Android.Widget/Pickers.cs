// Stand-in for Mono.Android's Android.Widget.DatePicker and TimePicker: the date and time a picker dialog shows and
// the device sets (month 0-based, as on Android).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { Today(); }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { Today(); }

        protected DatePicker(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void Today()
        {
            var now = Device.Now;
            Year = now.Year;
            Month = now.Month - 1;
            DayOfMonth = now.Day;
        }

        public int Year { get; private set; }

        /// <summary>The month, 0 for January.</summary>
        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        /// <summary>The earliest and latest dates offered, in milliseconds since the epoch (0 when not set).</summary>
        public long MinDate { get; set; }

        public long MaxDate { get; set; }

        /// <summary>Sets the date shown; the date-changed listener hears it.</summary>
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            // Throws for a date that does not exist, as the calendar would refuse it.
            new DateTime(year, month + 1, dayOfMonth);
            bool changed = year != Year || month != Month || dayOfMonth != DayOfMonth;
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
            if (changed)
            {
                onDateChangedListener?.OnDateChanged(this, year, month, dayOfMonth);
                DateChanged?.Invoke(this, new DateChangedEventArgs(year, month, dayOfMonth));
            }
        }

        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            Year = year;
            Month = monthOfYear;
            DayOfMonth = dayOfMonth;
            this.onDateChangedListener = onDateChangedListener;
        }

        IOnDateChangedListener onDateChangedListener;

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public partial interface IOnDateChangedListener
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }

        public partial class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
        }

        /// <summary>The date shown as a DateTime.</summary>
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);

        public override string ToString() => base.ToString() + " " + DateTime.ToString("dd/MM/yyyy");
    }

    public partial class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { Now(); }

        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { Now(); }

        protected TimePicker(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void Now()
        {
            var now = Device.Now;
            hour = now.Hour;
            minute = now.Minute;
            is24Hour = Android.Text.Format.DateFormat.Is24HourFormat(Context);
        }

        int hour, minute;
        bool is24Hour;

        /// <summary>The hour, 0-23.</summary>
        public int Hour
        {
            get => hour;
            set => SetTime(value, minute);
        }

        public int Minute
        {
            get => minute;
            set => SetTime(hour, value);
        }

        public Java.Lang.Integer CurrentHour
        {
            get => new Java.Lang.Integer(hour);
            set => Hour = value.IntValue();
        }

        public Java.Lang.Integer CurrentMinute
        {
            get => new Java.Lang.Integer(minute);
            set => Minute = value.IntValue();
        }

        public bool Is24HourView => is24Hour;

        public void SetIs24HourView(Java.Lang.Boolean is24HourView) => is24Hour = is24HourView.BooleanValue();

        void SetTime(int newHour, int newMinute)
        {
            // Android constrains the hour to 0-23 and the minute to 0-59, but this stub throws
            // IllegalArgumentException instead.
            if (newHour < 0 || newHour > 23 || newMinute < 0 || newMinute > 59)
                throw new Java.Lang.IllegalArgumentException("Invalid time " + newHour + ":" + newMinute);
            bool changed = newHour != hour || newMinute != minute;
            hour = newHour;
            minute = newMinute;
            if (changed)
            {
                onTimeChangedListener?.OnTimeChanged(this, hour, minute);
                TimeChanged?.Invoke(this, new TimeChangedEventArgs(hour, minute));
            }
        }

        IOnTimeChangedListener onTimeChangedListener;

        public void SetOnTimeChangedListener(IOnTimeChangedListener listener) => onTimeChangedListener = listener;

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        public partial interface IOnTimeChangedListener
        {
            void OnTimeChanged(TimePicker view, int hourOfDay, int minute);
        }

        public partial class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }

        public override string ToString() => base.ToString() + " " + hour.ToString("00") + ":" + minute.ToString("00");
    }
}
