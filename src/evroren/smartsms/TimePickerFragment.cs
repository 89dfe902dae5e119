/*
 * Wraps an Android time picker dialog in a support-library dialog fragment that reports the chosen
 * time through a callback. ShowTimeDialog creates the fragment through NewInstance with a callback
 * that writes the short time string into an EditText, then shows it. The dialog opens at the
 * current hour and minute in the device's 12- or 24-hour style, and OnTimeSet hands back a
 * DateTime on today's date.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Text.Format;
using Android.Widget;
using System;

namespace evroren.smartsms
{
    public class TimePickerFragment : Android.Support.V4.App.DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public static readonly string TAG = "X:" + typeof(TimePickerFragment).Name.ToUpper();
        public static string SetTime = "";
        /// <summary>
        /// Starts as an empty delegate so OnTimeSet can call it even on an instance not built
        /// through NewInstance.
        /// </summary>
        Action<DateTime> TimeSelectedHandler = delegate { };

        // created simple wrapper for the constructor so that created dialog has time fragment passed in, since we need to pass in the callback
        public static TimePickerFragment NewInstance(Action<DateTime> onTimeSelected)
        {
            TimePickerFragment frag = new TimePickerFragment();
            frag.TimeSelectedHandler = onTimeSelected;
            return frag;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime currentTime = DateTime.Now;
            bool is24HourFormat = DateFormat.Is24HourFormat(Activity);
            TimePickerDialog dialog = new TimePickerDialog(Activity, this, currentTime.Hour, currentTime.Minute, is24HourFormat);
            return dialog;
        }

        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Cancelling only raises the shared App flag; the time callback is not called.
            Smart_SMS.App.IsDateDialogCanceled = true;
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            DateTime currentTime = DateTime.Now;
            // The date is today's and seconds are 0, so picking 14:30 yields today at 14:30:00.
            DateTime selectedTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, hourOfDay, minute, 0);
            TimeSelectedHandler(selectedTime);
        }

        public static void ShowTimeDialog(FragmentActivity act, EditText text)
        {
            TimePickerFragment frag = TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                text.Text = time.ToShortTimeString();
            });
            frag.Show(act.SupportFragmentManager, TAG);
        }


    }
}
