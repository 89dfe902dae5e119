// Stand-in for Mono.Android's Android.App.DatePickerDialog and TimePickerDialog: alerts holding a DatePicker or
// TimePicker with OK and Cancel. OK gives the picked date or time to the app's listener (OnDateSet/OnTimeSet); Cancel
// cancels the dialog. The device sets the picker and presses OK (Device.PickDate, Device.PickTime).
using Android.Content;
using Android.Widget;

namespace Android.App
{
    public partial class DatePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
            : this(context, 0, listener, year, month, dayOfMonth) { }

        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
            : base(context, themeResId)
        {
            this.listener = listener;
            DatePicker = new DatePicker(context);
            // Android makes the dialog itself the picker's date-changed listener; this stub gives
            // none.
            DatePicker.Init(year, monthOfYear, dayOfMonth, null);
            SetView(DatePicker);
            // These labels are fixed English text here, where Android takes them from its own
            // localized strings.
            SetButton((int)DialogButtonType.Positive, "OK", this);
            SetButton((int)DialogButtonType.Negative, "Cancel", this);
        }

        /// <summary>The picker the dialog shows (month 0-based).</summary>
        public DatePicker DatePicker { get; }

        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                case (int)DialogButtonType.Positive:
                    if (listener != null)
                    {
                        DatePicker.ClearFocus();
                        listener.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
                    }
                    break;
                case (int)DialogButtonType.Negative:
                    Cancel();
                    break;
            }
        }

        public partial interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public partial class TimePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        readonly IOnTimeSetListener listener;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
            : this(context, 0, listener, hourOfDay, minute, is24HourView) { }

        public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
            : base(context, themeResId)
        {
            this.listener = listener;
            TimePicker = new TimePicker(context);
            TimePicker.SetIs24HourView(new Java.Lang.Boolean(is24HourView));
            UpdateTime(hourOfDay, minute);
            SetView(TimePicker);
            SetButton((int)DialogButtonType.Positive, "OK", this);
            SetButton((int)DialogButtonType.Negative, "Cancel", this);
        }

        /// <summary>The picker the dialog shows (Android keeps it private; the device sets it).</summary>
        internal TimePicker TimePicker { get; }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            TimePicker.Hour = hourOfDay;
            TimePicker.Minute = minuteOfHour;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                case (int)DialogButtonType.Positive:
                    if (listener != null)
                    {
                        TimePicker.ClearFocus();
                        listener.OnTimeSet(TimePicker, TimePicker.Hour, TimePicker.Minute);
                    }
                    break;
                case (int)DialogButtonType.Negative:
                    Cancel();
                    break;
            }
        }

        public partial interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}
