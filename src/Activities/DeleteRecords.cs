/*
 * Lets the user delete rows from the CALLLOG table of App.SmartDatabse. The choices are all rows,
 * rows in the previous calendar month, rows whose month matches a spinner choice in any year, or
 * rows between two typed dates. The radio group sets SelectedOption and shows either the spinner
 * or the date-range fields. The spinner builds the month query into SelectedDeleteQueryByMonth,
 * and the delete button reads these fields when clicked. Touching either date field opens a date
 * dialog once per gesture; IsTouched guards this, and text changes and App.IsDateDialogCanceled
 * reset it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Com.Bumptech.Glide.Load.Resource.Gif;
using Com.Bumptech.Glide.Request.Target;
using System;
using Com.Theartofdev.Edmodo.Cropper;
using Android.Provider;
using Com.Bumptech.Glide.Request;
using BLISSAndroid;
using static Android.Views.View;
using SearchView = Android.Support.V7.Widget.SearchView;
using Android.Webkit;
using Android.Net;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Delete Records",Theme = "@style/AppTheme.NoActionBar")]
    public class DeleteRecords : AppCompatActivity, AdapterView.IOnItemSelectedListener, RadioGroup.IOnCheckedChangeListener, View.IOnTouchListener
    {
        public ProgressBar ProgressOverLay;
        public Spinner SelectedMonthSpinner;
        public RadioGroup DeleteRadioGroup;
        /// <summary>
        /// SelectedDeleteQueryByMonth holds a complete DELETE statement built by OnItemSelected.
        /// The other radio options set it to null, and only option 3 runs it.
        /// </summary>
        public string SelectedMonth = null, SelectedDeleteQueryByMonth = null;
        /// <summary>
        /// Takes the values 1 to 4, matching the radio cases in OnCheckedChanged. The default of 1
        /// means a click before any radio change deletes every row.
        /// </summary>
        public int SelectedOption = 1;
        public string[] Months = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        /// <summary>
        /// Runs parallel to Months: the same index gives the two-digit month text that SQLite's
        /// strftime('%m', ...) returns. For example, index 0 gives "01".
        /// </summary>
        public string[] MonthsIndex = { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12" };
        public LinearLayout CustomDateRange;
        public EditText FromDate, ToDate;
        public Button DeleteLog;
        private InputMethodManager Input;
        /// <summary>
        /// True once a touch has opened a date dialog, so the later touch events of the same
        /// gesture do not open another one.
        /// </summary>
        public bool IsTouched = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DeleteRecords);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            ProgressOverLay = FindViewById<ProgressBar>(Resource.Id.ProgressOverLayLogDelete);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Input = (InputMethodManager)GetSystemService(InputMethodService);
            SelectedMonthSpinner = FindViewById<Spinner>(Resource.Id.SelectedMonthSpinner);
            DeleteRadioGroup = FindViewById<RadioGroup>(Resource.Id.DeleteRadioGroup);
            DeleteLog = FindViewById<Button>(Resource.Id.DeleteLog);
            CustomDateRange = FindViewById<LinearLayout>(Resource.Id.CustomDateRange);
            FromDate = FindViewById<EditText>(Resource.Id.FromDate);
            ToDate = FindViewById<EditText>(Resource.Id.ToDate);
            // Reading SetListeners attaches every handler and returns true, so the spinner is
            // filled only after its listener is in place. Each read adds the Click and TextChanged
            // handlers again, which is why it is read only once.
            if (SetListeners)
                SetData();
        }

        public bool SetListeners
        {
            get
            {
                DeleteLog.Click += DeleteLog_Click;
                SelectedMonthSpinner.OnItemSelectedListener = this;
                DeleteRadioGroup.SetOnCheckedChangeListener(this);
                FromDate.SetOnTouchListener(this);
                ToDate.SetOnTouchListener(this);
                FromDate.TextChanged += FromDate_TextChanged;
                ToDate.TextChanged += ToDate_TextChanged;
                return true;
            }
        }

        /// <summary>
        /// Any text change in either date field clears IsTouched, so the next touch opens the
        /// dialog again.
        /// </summary>
        private void ToDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTouched = false;
        }

        private void FromDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTouched = false;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // This id closes the screen; the base handler still runs afterwards.
            if (item.ItemId == 16908332)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }
        public void SetData()
        {
            // The spinner lists the Months names in order, so a spinner position indexes Months
            // and MonthsIndex directly.
            ArrayAdapter Spinner_adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleSpinnerItem, Months);
            SelectedMonthSpinner.Adapter = Spinner_adapter;
        }
        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            // Example: position 2 gives "March" and a statement that deletes rows whose DATES
            // month is 03 in every year, since only the month part is compared. The month text
            // comes from the fixed MonthsIndex array, not from typed input.
            SelectedMonth = Months[position];
            SelectedDeleteQueryByMonth = "DELETE FROM CALLLOG WHERE STRFTIME('%m', DATES) = '" + MonthsIndex[position] + "'";
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            switch (checkedId)
            {
                // Each case sets the option and shows only the inputs it needs: the spinner for
                // option 3, the date range for option 4.
                case Resource.Id.AllLogs:
                    SelectedOption = 1;
                    SelectedDeleteQueryByMonth = null;
                    SelectedMonthSpinner.Visibility = ViewStates.Gone;
                    CustomDateRange.Visibility = ViewStates.Gone;
                    break;
                case Resource.Id.ThisMonth:
                    SelectedOption = 2;
                    SelectedDeleteQueryByMonth = null;
                    SelectedMonthSpinner.Visibility = ViewStates.Gone;
                    CustomDateRange.Visibility = ViewStates.Gone;
                    break;
                case Resource.Id.LastMonth:
                    SelectedOption = 3;
                    // The other options clear the month query, and the spinner reports only
                    // changes, so the query is rebuilt here from the position already shown.
                    // SelectedItemPosition is negative when nothing is selected.
                    if (SelectedMonthSpinner.SelectedItemPosition >= 0)
                        OnItemSelected(SelectedMonthSpinner, null, SelectedMonthSpinner.SelectedItemPosition, 0);
                    SelectedMonthSpinner.Visibility = ViewStates.Visible;
                    CustomDateRange.Visibility = ViewStates.Gone;
                    break;
                case Resource.Id.CustomDate:
                    SelectedOption = 4;
                    SelectedDeleteQueryByMonth = null;
                    SelectedMonthSpinner.Visibility = ViewStates.Gone;
                    CustomDateRange.Visibility = ViewStates.Visible;
                    break;
                default:
                    break;
            }
        }

        private void DeleteLog_Click(object sender, EventArgs e)
        {
            // Option 4 needs both dates. The typed text is passed as bound arguments, and BETWEEN
            // includes both ends.
            if (SelectedOption == 4)
            {
                if (!string.IsNullOrEmpty(FromDate.Text) && !string.IsNullOrEmpty(ToDate.Text))
                {
                    App.SmartDatabse.Sqldb.Delete("CALLLOG", "DATES BETWEEN ? AND ?", new string[] { FromDate.Text, ToDate.Text });
                    Toast.MakeText(this, "All Records Has Been Deleted For Given Date.", ToastLength.Short).Show();
                }
                else
                    Toast.MakeText(this, "Date Must Be Selected.", ToastLength.Short).Show();
            }
            else if (SelectedOption == 3)
            {
                // Runs the statement that OnItemSelected built for the spinner's month.
                App.SmartDatabse.Sqldb.ExecSQL(SelectedDeleteQueryByMonth);
                Toast.MakeText(this, $"All Records Has Been Deleted For {SelectedMonth}.", ToastLength.Short).Show();
            }
            else if (SelectedOption == 2)
            {
                // Steps back Day-1 days to the 1st of this month. Example: on day 15, 14 days back
                // is day 1. One day before that is the last day of the previous month, and one
                // month before day 1 is that month's 1st, so the range spans exactly the previous
                // month.
                DateTime firstDayOfMonth = DateTime.Today.AddDays(-(DateTime.Today.Day - 1));
                DateTime lastDayPreviousMonth = firstDayOfMonth.AddDays(-1);
                DateTime firstDayOfPreviousMonth = firstDayOfMonth.AddMonths(-1);
                // The bounds are written as yyyy-MM-dd text. When DATES holds text in the same
                // form, string order equals date order, so BETWEEN selects the whole previous
                // month.
                App.SmartDatabse.Sqldb.Delete("CALLLOG", "DATES BETWEEN ? AND ?", new string[] { firstDayOfPreviousMonth.ToString("yyyy'-'MM'-'dd"), lastDayPreviousMonth.ToString("yyyy'-'MM'-'dd") });
                Toast.MakeText(this, "All Records Has Been Deleted For Last Month.", ToastLength.Short).Show();
            }
            else
            {
                // A null where clause makes SQLiteDatabase.Delete remove every row of the table.
                App.SmartDatabse.Sqldb.Delete("CALLLOG", null, null);
                Toast.MakeText(this, "All Records Has Been Deleted.", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Called for every motion event on the two date fields. Only the first event while
        /// IsTouched is false opens the dialog and hides the keyboard. Returning true consumes
        /// every event, so the field never handles the touch itself.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // When App.IsDateDialogCanceled is set, IsTouched is cleared and the shared flag is
            // reset. The next touch then opens the dialog even though the field's text did not
            // change.
            if (App.IsDateDialogCanceled)
            {
                IsTouched = false;
                App.IsDateDialogCanceled = false;
            }
            if (IsTouched == false)
            {
                if (v == FromDate)
                {
                    // Both format arguments are yyyy-MM-dd, the same form DeleteLog_Click uses for
                    // its date bounds.
                    evroren.smartsms.DatePickerFragment.ShowDateDialog(this, FromDate, "yyyy'-'MM'-'dd","yyyy'-'MM'-'dd");
                    Input.HideSoftInputFromWindow(FromDate.WindowToken, HideSoftInputFlags.None);
                }
                else if (v == ToDate)
                {
                    evroren.smartsms.DatePickerFragment.ShowDateDialog(this, ToDate, "yyyy'-'MM'-'dd", "yyyy'-'MM'-'dd");
                    Input.HideSoftInputFromWindow(ToDate.WindowToken, HideSoftInputFlags.None);
                }
                IsTouched = true;
            }
            return true;
        }
    }
}
