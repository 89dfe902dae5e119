/*
 * Activates the app from a mobile number. OnCreate makes sure App.SmartDatabse exists, runs
 * SmartUpgrade and calls SetAppSubscription(1). On API 30 and above it also tries FormatRequest,
 * which restarts the app from SplashActivity if it succeeds. Continue checks the number. The test
 * account is granted admin directly. Otherwise, with internet, mobileFormatRequest runs. A "true"
 * reply restarts the app, and any other reply requests an OTP and moves to RegisterOtp or
 * RegisterApplication. MobileNumberInput is set by Continue_Click and read later by
 * ProcessOtpVerification.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views.InputMethods;
using static Android.Views.InputMethods.InputMethodManager;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Smart_SMS
{
    [Activity(Label = "Verify Account")]
    public class VerifyAccount : AppCompatActivity
    {
        private EditText MobileNumber;
        private Button Continue;
        /// <summary>
        /// The field initializer captures App.Zalrovia when the activity object is constructed.
        /// </summary>
        public ZALROVIAAndroid.ZalroviaRegistrationMobile Zalrovia = App.Zalrovia;
        private string MobileNumberInput;
        public ProgressBar ActionProgress;
        public InputMethodManager imm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.verifyaccount_layout);
            // AdjustResize shrinks the layout above the keyboard, and StateHidden keeps the
            // keyboard closed when the screen opens.
            Window.SetSoftInputMode(SoftInput.AdjustResize | SoftInput.StateHidden);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);

            MobileNumber = FindViewById<EditText>(Resource.Id.MobileNumber);
            ActionProgress = FindViewById<ProgressBar>(Resource.Id.ActionProgressPostMessage);
            MobileNumber.TextChanged += MobileNumber_TextChanged;

            Continue = FindViewById<Button>(Resource.Id.ContinueVerifyAccount);
            MobileNumber.RequestFocus();
            MobileNumber.SetCursorVisible(true);
            Continue.Click += Continue_Click;
            // The database is created with this activity as its context only if no earlier screen
            // has already created it.
            if (App.SmartDatabse == null)
                App.SmartDatabse = new Database.SmartDatabase(this);
            new Database.SmartUpgrade();
            App.SmartDatabse.SetAppSubscription(1);

            // Cast to int, SdkInt > 29 means API 30 and above.
            if ((int)Android.OS.Build.VERSION.SdkInt > 29)
                PreFormatRequest();
        }

        public async void PreFormatRequest()
        {
            ActionProgress.Visibility = ViewStates.Visible;
            Continue.Visibility = ViewStates.Gone;
            await Task.Delay(1000);
            // The result is trimmed and compared with NoStringsAttach.True to decide between
            // restarting and staying on this screen.
            string resp = await Task.Run(() => Zalrovia.FormatRequest(App.UniqueProductCodeSmartCombo, App.AppLicenseFileDirectory, ""));
            if (resp.Trim() == NoStringsAttach.True)
            {
                var HomePageIntent = new Intent(this, typeof(SplashActivity));
                // NewTask together with ClearTask removes the existing task, so SplashActivity
                // becomes its only activity.
                HomePageIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(HomePageIntent);
            }
            else
            {
                // When the format request fails, checkRegistration is called and the Continue
                // button is shown again.
                Zalrovia.checkRegistration(App.AppName, App.UniqueProductCode, App.AppLicenseFileDirectory, App.MachineId, "");
                ActionProgress.Visibility = ViewStates.Gone;
                Continue.Visibility = ViewStates.Visible;
            }
        }

        private async void Continue_Click(object sender, EventArgs e)
        {
            MobileNumberInput = MobileNumber.Text;
            if (Continue.Text == "")
                return;
            else if (string.IsNullOrEmpty(MobileNumberInput))
                MobileNumber.SetError("Mobile Number Should Not Be Empty.", null);
            else if (MobileNumberInput.Length < 10)
                MobileNumber.SetError("Enter A Valid Mobile Number.", null);
            else
            {
                // Clears an error shown by an earlier attempt.
                MobileNumber.SetError((string)null, null);
                if (MobileNumberInput == App.TestAccount)
                {
                    ActionProgress.Visibility = ViewStates.Visible;
                    // The test account waits 5 seconds and sets IsAdmin without contacting the
                    // server.
                    await Task.Delay(5000);
                    App.SaveSettings("IsAdmin", true);
                    Intent MainPage = new Intent(this, typeof(SplashActivity));
                    // AddNextIntentWithParentStack rebuilds the manifest-declared parent
                    // activities under SplashActivity before starting it.
                    Android.App.TaskStackBuilder.Create(this).AddNextIntentWithParentStack(MainPage).StartActivities();
                }
                else
                {
                    if (App.IsInternet == Xamarin.Essentials.NetworkAccess.Internet)
                    {
                        ActionProgress.Visibility = ViewStates.Visible;
                        Continue.Visibility = ViewStates.Gone;
                        await Task.Delay(1000);
                        // The new thread immediately hands its work back to the UI thread. Only
                        // Format runs on a background task, so the Toast, the navigation and
                        // ProcessOtpVerification all run on the UI thread.
                        new Thread(new ThreadStart(delegate
                        {
                            RunOnUiThread(async () =>
                            {
                                string resp = await Task.Run(() => Format());
                                if (resp.Trim().Equals("true"))
                                {
                                    Toast.MakeText(this, "Application Is Now Active.", ToastLength.Short).Show();
                                    Intent MainPage = new Intent(this, typeof(SplashActivity));
                                    Android.App.TaskStackBuilder.Create(this).AddNextIntentWithParentStack(MainPage).StartActivities();
                                }
                                else
                                {
                                    ProcessOtpVerification();
                                }
                            });
                        })).Start();

                    }
                    else
                        Toast.MakeText(this, "No Internet Connection. Connect To Internet First.", ToastLength.Long).Show();
                }
            }
        }

        public string Format()
        {
            return Zalrovia.mobileFormatRequest("");
        }

        public void ProcessOtpVerification()
        {
            // The app signatures are URL-encoded and sent with the number. A reply containing
            // NoStringsAttach.Success opens RegisterOtp, and any other reply opens
            // RegisterApplication. Both paths then close this screen.
            string Result = Zalrovia.requestOTPNew(MobileNumberInput, UrlEncode(new HelperClass.AppSignatureHelper(this).GetAppSignatures()));
            if (Result.Contains(NoStringsAttach.Success))
                StartActivity(typeof(RegisterOtp));
            else
                StartActivity(typeof(RegisterApplication));
            Finish();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.profile_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public string UrlEncode(string Url)
        {
            return HttpUtility.UrlEncode(Url);
        }

        private void MobileNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Once exactly 10 characters have been typed, the keyboard is hidden. Typing an 11th
            // character does not hide it again.
            if (MobileNumber.Text.Length == 10)
            {
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
            }
            else if (item.ItemId == Resource.Id.HelpProfileSupport)
            {
                // The help menu item opens RegisterApplication but leaves this screen in the back
                // stack.
                StartActivity(typeof(RegisterApplication));
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
