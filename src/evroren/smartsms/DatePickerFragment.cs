using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using System;
using System.Globalization;

namespace evroren.smartsms
{
    /// <summary>
    /// Dialog fragment that shows a date picker and passes the picked date to a callback.
    /// </summary>
    public class DatePickerFragment : Android.Support.V4.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
        DateTime StartDate = DateTime.Now;
        Action<DateTime> DateSelectedHandler = delegate { };

        public static DatePickerFragment NewInstance(DateTime StartDate, Action<DateTime> onDateSelected)
        {
            DatePickerFragment frag = new DatePickerFragment();
            frag.StartDate = StartDate;
            frag.DateSelectedHandler = onDateSelected;
            return frag;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The picker counts months from 0.
            DatePickerDialog dialog = new DatePickerDialog(Activity, this, StartDate.Year, StartDate.Month - 1, StartDate.Day);
            return dialog;
        }

        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Cancelling only sets this shared flag; the date callback is not called.
            Smart_SMS.App.IsDateDialogCanceled = true;
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            DateTime selectedDate = new DateTime(year, month + 1, dayOfMonth);
            DateSelectedHandler(selectedDate);
        }

        /// <summary>
        /// Writes the picked date into the text box in Format. The picker opens at the date already in the box when
        /// it reads in Format2, else at today.
        /// </summary>
        public static void ShowDateDialog(FragmentActivity act, EditText text, string Format, string Format2)
        {
            DateTime StartDate;
            if (!DateTime.TryParseExact(text.Text, Format2, CultureInfo.InvariantCulture, DateTimeStyles.None, out StartDate))
                StartDate = DateTime.Now;

            DatePickerFragment frag = DatePickerFragment.NewInstance(StartDate, delegate (DateTime date)
            {
                text.Text = date.ToString(Format, CultureInfo.InvariantCulture);
            });
            frag.Show(act.SupportFragmentManager, TAG);
        }
    }
}
