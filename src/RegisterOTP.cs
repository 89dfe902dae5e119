/*
 * Registers the licence from a licence key and a one-time code, either read automatically from an
 * SMS or typed by the user. OnCreate starts the SMS retriever and a one-second timer. The timer's
 * CheckStatus callback polls App.PinLicenseText while counting App.OtpTimer down on screen. When
 * text arrives, the timer is disposed; then either the screen closes on an "Error" message, or
 * RegisterApplication parses the key and code out of the text. When the countdown reaches zero,
 * the register button appears for manual entry. Both paths end in Bliss.registerByPIN, and success
 * restarts the app at SplashActivity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using BLISSAndroid;
using System;
using Android.Util;
using Android.Text;
using System.Threading.Tasks;
using System.Threading;
using Android.Views.InputMethods;
using Android.Gms.Auth.Api.Phone;

namespace Smart_SMS
{
    [Activity(Label = "Register Application")]
    public class RegisterOtp : AppCompatActivity, ITextWatcher, Android.Gms.Tasks.IOnSuccessListener, Android.Gms.Tasks.IOnFailureListener, INoCopySpan
    {
        BlissRegistrationMobile Bliss = App.Bliss;
        /// <summary>
        /// Shared by OnCreate, CheckStatus and OnDestroy. It carries the timer, so the callback can
        /// dispose it and OnDestroy can stop it if it is still running.
        /// </summary>
        private TimerState State;
        /// <summary>
        /// Cleared when the countdown reaches zero. After that, CheckStatus keeps polling for SMS
        /// text but stops updating the countdown.
        /// </summary>
        private bool IfCallAgain = true;

        private EditText KeyNumber;
        private EditText OtpNumber;
        private Button Register;
        private InputMethodManager imm;
        private ProgressBar ActionProgress;
        private TextView OtpTimerText;
        /// <summary>
        /// Set by BeforeTextChanged when an edit removes characters, so AfterTextChanged does not
        /// re-append a hyphen while the user deletes.
        /// </summary>
        private bool IsBackFired = false;



        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.RegisterOtp);
            // Keeps the keyboard closed when the screen opens, and resizes the layout when the
            // keyboard does appear.
            this.Window.SetSoftInputMode(SoftInput.AdjustResize | SoftInput.StateHidden);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            IfCallAgain = true;

            imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            KeyNumber = FindViewById<EditText>(Resource.Id.txtKeyNumber);
            // The activity itself is the watcher that inserts hyphens; the TextChanged handler
            // below only closes the keyboard. Both run on every change to the key field.
            KeyNumber.AddTextChangedListener(this);
            KeyNumber.TextChanged += KeyNumber_TextChanged;

            OtpNumber = FindViewById<EditText>(Resource.Id.txtOtpNumber);
            OtpNumber.TextChanged += OtpNumber_TextChanged;

            Register = FindViewById<Button>(Resource.Id.btnRegisterNow);
            Register.Click += Register_Click;

            // Start listening for SMS messages
            var client = SmsRetriever.GetClient(this);
            // The retriever only starts listening here. SmsRetrieverReceiver puts the message text in
            // App.PinLicenseText, which CheckStatus polls.
            var task = client.StartSmsRetriever();

            // OnSuccess only shows a toast and OnFailure does nothing, so the countdown runs
            // either way.
            task.AddOnSuccessListener(this);
            task.AddOnFailureListener(this);

            State = new TimerState();

            TimerCallback TCallback = new TimerCallback(CheckStatus);
            // The first tick comes after one second. CheckStatus runs on a thread-pool thread,
            // which is why every UI change there goes through RunOnUiThread.
            var Timer = new Timer(TCallback, State, 1000, 1000);

            State.tmr = Timer;

            ActionProgress = FindViewById<ProgressBar>(Resource.Id.prgAction);
            OtpTimerText = FindViewById<TextView>(Resource.Id.txtOtpTimer);

            // Starts in waiting mode: spinner and countdown visible, register button hidden until
            // the countdown ends or parsing fails.
            Register.Visibility = ViewStates.Gone;
            ActionProgress.Visibility = ViewStates.Visible;
            OtpTimerText.Visibility = ViewStates.Visible;
        }

        private void KeyNumber_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // At 25 characters, the minimum length Register_Click accepts, the keyboard is hidden.
            if (KeyNumber.Text.Length == 25)
            {
                imm.HideSoftInputFromWindow(KeyNumber.WindowToken, 0);
            }
        }

        private void OtpNumber_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Five characters is the minimum code length Register_Click accepts, so the keyboard
            // closes there.
            if (OtpNumber.Text.Length == 5)
            {
                imm.HideSoftInputFromWindow(OtpNumber.WindowToken, 0);
            }
        }

        private void Register_Click(object sender, EventArgs e)
        {
            // Checks run in this order, so an empty key is reported before anything about the
            // code. A code under five characters or a key under 25 is refused before the
            // registration client is called.
            if (String.IsNullOrEmpty(KeyNumber.Text))
                Toast.MakeText(this, "License Key Is Required.", ToastLength.Short).Show();
            else if (String.IsNullOrEmpty(OtpNumber.Text))
                Toast.MakeText(this, "OTP Is Required.", ToastLength.Short).Show();
            else if (OtpNumber.Text.Length < 5)
                Toast.MakeText(this, "Invalid One Time Password.", ToastLength.Short).Show();
            else if (KeyNumber.Text.Length < 25)
                Toast.MakeText(this, "Invalid License Key.", ToastLength.Short).Show();
            else
            {
                Register.Visibility = ViewStates.Gone;
                ActionProgress.Visibility = ViewStates.Visible;
                // The empty first argument skips message parsing, so the typed code and key go
                // straight to registerByPIN.
                RegisterApplication("", OtpNumber.Text, KeyNumber.Text);
            }
        }

        private void CheckStatus(object state)
        {
            TimerState _state = (TimerState)state;
            _state.counter++;

            // While no text has arrived, each tick reschedules the next one for a second later, so
            // polling stays at about once per second.
            if (App.PinLicenseText == "")
                _state.tmr.Change(1000, 100);

            if (App.PinLicenseText != "")
            {
                // A message containing "Error" ends the flow: the timer is disposed, the text is
                // shown as a toast and then cleared, and the activity closes.
                if (App.PinLicenseText.Contains("Error"))
                {
                    if (_state.tmr != null)
                        _state.tmr.Dispose();

                    // Once this is null, OnDestroy's null-conditional dispose skips the timer.
                    _state.tmr = null;

                    RunOnUiThread(() =>
                    {
                        KeyNumber.Text = App.UniqueProductCode + "-";
                        KeyNumber.SetSelection(KeyNumber.Text.Length);
                        Toast.MakeText(this, App.PinLicenseText, ToastLength.Short).Show();
                        App.PinLicenseText = "";
                        this.Finish();
                    });
                }
                else
                {
                    if (_state.tmr != null)
                        _state.tmr.Dispose();

                    _state.tmr = null;

                    RunOnUiThread(() =>
                    {
                        // Empty code and key make RegisterApplication take both from the message.
                        // Clearing App.PinLicenseText leaves it empty for the next wait.
                        RegisterApplication(App.PinLicenseText, "", "");
                        App.PinLicenseText = "";
                    });
                }
            }
            else
            {
                if (IfCallAgain)
                {
                    RunOnUiThread(() =>
                    {
                        UpdateTimerText();
                    });
                }
            }
        }

        private void UpdateTimerText()
        {
            // App.OtpTimer holds the remaining time as "MM:SS". Each call takes one second off and
            // writes the result back. For example, "00:05" becomes "00:04", since single-digit
            // seconds get a leading zero.
            string Time = App.OtpTimer;
            string[] Parts = Time.Split(':');

            int Minutes = Convert.ToInt32(Parts[0]);
            int Seconds = Convert.ToInt32(Parts[1]);

            // At "00:00" the shared countdown is reset to "00:30" for the next wait, and
            // IfCallAgain stops further display updates. The key field is primed with the product
            // code and a hyphen, cursor at the end, for manual entry.
            if (Seconds == 0 && Minutes == 0)
            {
                App.OtpTimer = "00:30";
                IfCallAgain = false;
                KeyNumber.Text = App.UniqueProductCode + "-";
                KeyNumber.SetSelection(KeyNumber.Text.Length);
                KeyNumber.RequestFocus();
                Register.Visibility = ViewStates.Visible;
                ActionProgress.Visibility = ViewStates.Gone;
                OtpTimerText.Visibility = ViewStates.Gone;
                return;
            }

            // When seconds are zero but minutes are not, minutes drop by one and seconds restart
            // at 29; for example, "01:00" becomes "00:29".
            if (Seconds == 0)
            {
                int nSec = 29;
                int nMin = Minutes - 1;

                string NewTime;
                if(nSec.ToString().Length == 2)
                    NewTime = "0" + nMin.ToString() + ":" + nSec.ToString();
                else
                    NewTime = "0" + nMin.ToString() + ":0" + nSec.ToString();

                App.OtpTimer = NewTime;
            }
            else
            {
                int nSec = Seconds - 1;

                string NewTime;
                if (nSec.ToString().Length == 2)
                    NewTime = "0" + Minutes.ToString() + ":" + nSec.ToString();
                else
                    NewTime = "0" + Minutes.ToString() + ":0" + nSec.ToString();

                App.OtpTimer = NewTime;
            }

            OtpTimerText.Text = App.OtpTimer;
        }

        /// <summary>
        /// The message is expected to read "...key &lt;licence key&gt; is &lt;code&gt;...". The
        /// text after the first "key" and before the next "is" is the key, and the first five
        /// characters after "is" are the code. A message without both words, or a code shorter than
        /// five characters, leaves the key and code to be typed.
        /// </summary>
        private async void RegisterApplication(string Key, string PinNum = "", string KeyNum = "")
        {
            // Waits a second before any work. Because the method is async void, callers such as
            // CheckStatus carry on immediately without awaiting it.
            await System.Threading.Tasks.Task.Delay(1000);

            if (!String.IsNullOrEmpty(Key))
            {
                try
                {
                    // Example: for "Your key ABCDE-12345 is 67890", splitting on "key" and taking
                    // index 1 gives " ABCDE-12345 is 67890". Splitting that on "is" gives "
                    // ABCDE-12345 " and " 67890". So the key is "ABCDE-12345" and the code is
                    // "67890".
                    string[] ExtractText = Key.Split(new string[] { "key" }, StringSplitOptions.None)[1].Split(new string[] { "is" }, StringSplitOptions.None);
                    PinNum = ExtractText[1].Trim().Substring(0, 5);
                    KeyNum = ExtractText[0].Trim();
                }
                catch (Exception)
                {
                    // Returns without calling registerByPIN, swapping the spinner and countdown
                    // for the register button so the user can type the values.
                    Register.Visibility = ViewStates.Visible;
                    ActionProgress.Visibility = ViewStates.Gone;
                    OtpTimerText.Visibility = ViewStates.Gone;
                    return;
                }
            }
            // Shows the values being submitted, whether parsed or typed. The text watchers on both
            // fields also run for these assignments.
            KeyNumber.Text = KeyNum;
            OtpNumber.Text = PinNum;

            // registerByPIN runs on a worker thread, with its third argument empty. Only a reply
            // of "true", ignoring surrounding whitespace, counts as success.
            var Result = await System.Threading.Tasks.Task.Run(() => { return Bliss.registerByPIN(KeyNum, PinNum, ""); });
            
            if (Result.Trim() == "true")
            {
                Toast.MakeText(this, "Your Smart SMS has been registered successfully!", ToastLength.Short).Show();

                // Clear Backstack While Activating Application After Registration
                var MainPage = new Android.Content.Intent(this, typeof(SplashActivity));
                Android.App.TaskStackBuilder.Create(this).AddNextIntentWithParentStack(MainPage).StartActivities();
            }
            else
                Toast.MakeText(this, "License Is Not Active Or Expired.", ToastLength.Short).Show();

            // Runs after both success and failure, restoring the button and hiding the spinner
            // even once the new task has been started.
            Register.Visibility = ViewStates.Visible;
            ActionProgress.Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // The timer is null once CheckStatus has handled a message. Otherwise this stops the
            // still-running poll when the screen is destroyed.
            State.tmr?.Dispose();
            base.OnDestroy();
        }


        #region OtpEvents

        public void AfterTextChanged(IEditable s)
        {
            // Emptying the field resets the deletion flag, so hyphen insertion resumes for new
            // typing.
            if (s.Length() == 0)
            {
                IsBackFired = false;
            }
            if (!IsBackFired)
            {
                if (s.Length() >= 0)
                {
                    // Lengths count hyphens already in the text: typing the fifth character gives
                    // "ABCDE-", six characters. The append re-enters this watcher, but the new
                    // length matches none of these values, so only one hyphen is added at each
                    // boundary.
                    if (s.Length() == 5 || s.Length() == 10|| s.Length() == 15 || s.Length() == 20)
                    {
                        s.Append('-');
                    }
                }
                else if (s.Length() >= 6)
                {
                    if (s.Length() == 10 || s.Length() == 15 || s.Length() == 20)
                    {
                        s.Append('-');
                    }
                }
            }
        }
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            // A deletion replaces more characters than it inserts. For example, backspacing
            // "ABCDE-" to "ABCDE" sets the flag, so AfterTextChanged does not put the hyphen
            // straight back.
            if (after < count)
                IsBackFired = true;
            else
                IsBackFired = false;
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }
        #endregion

        #region OTP AutoRead Interface Implementation

        public void OnSuccess(Java.Lang.Object result)
        {
            // Confirms only that the retriever started. The message text arrives through
            // App.PinLicenseText, not through this callback.
            Toast.MakeText(this, "Waiting For One Time Password.", ToastLength.Short).Show();
        }

        public void OnFailure(Java.Lang.Exception e)
        {

        }
        #endregion

        /// <summary>
        /// Passed to CheckStatus as its state argument, so the timer callback can reach and dispose
        /// its own timer.
        /// </summary>
        public class TimerState
        {
            public int counter = 0;
            public Timer tmr;
        }
    }
}
