/*
 * Runs the PIN lock screen in one of three modes chosen elsewhere through App.SecurityCalls: Lock
 * sets a new PIN, Unlock removes the stored one, and Open checks the PIN before showing Settings.
 * OnCreate shows the stage 1 prompt. Each tap on the menu's Okay item reads PasswordText and moves
 * the flow forward. Lock mode needs two matching entries. Unlock and Open compare a single entry
 * with App.SmartDatabse.SecurityPassCode. Every successful path ends in SetLockText(3), which
 * carries out the mode's action and closes the screen.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Android.Views;
using Android.Animation;
using Android.Support.V7.Widget;
using System;

namespace Smart_SMS
{
    [Activity(Label = "Security")]
    public class Security : AppCompatActivity
    {
        /// <summary>
        /// Holds the first PIN entered in Lock mode. An empty value means no entry has been
        /// accepted yet, and OnOptionsItemSelected uses that to tell which step it is on.
        /// </summary>
        private string FirstPinCode = "";
        /// <summary>
        /// Holds the confirming entry in Lock mode. It is reset to empty after a mismatch, so the
        /// next entry is checked against the same FirstPinCode.
        /// </summary>
        private string SecondPinCode = "";
        private EditText PasswordText;
        private TextView AlertText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.security_layout);
            PasswordText = FindViewById<EditText>(Resource.Id.InputPasswordText);
            AlertText = FindViewById<TextView>(Resource.Id.textAlert);
            SetLockText(1);
        }

        /// <summary>
        /// Stage 1 shows the opening prompt for the current mode. Stage 2 shows the confirm prompt,
        /// in Lock mode only. Stage 3 applies the result. A mode outside the three leaves the text
        /// and the settings untouched.
        /// </summary>
        private void SetLockText(int Stage)
        {
            if (Stage == 1)
            {
                if (App.SecurityCalls == App.SecurityProtocall.Lock)
                {
                    AlertText.Text = "Enter Your Pin And Tap Top 'Okay' Button To Re-Enter. Make Sure To Enter Some Strong Pin Code.";
                    ShakeAnimation(AlertText);
                }
                else if (App.SecurityCalls == App.SecurityProtocall.Unlock)
                {
                    AlertText.Text = "Enter Your Exisitng Pin And Tap Top 'Okay' Button To Remove Lock.";
                    ShakeAnimation(AlertText);
                }
                else if (App.SecurityCalls == App.SecurityProtocall.Open)
                {
                    AlertText.Text = "Enter Your Exisitng Pin And Tap Top 'Okay' Button To Open Settings Page.";
                    ShakeAnimation(AlertText);
                }
            }
            else if (Stage == 2)
            {
                if (App.SecurityCalls == App.SecurityProtocall.Lock)
                {
                    AlertText.Text = "Enter Your Pin Again And Tap Top 'Okay' Button To Confirm.";
                    ShakeAnimation(AlertText);
                }
            }
            else if (Stage == 3)
            {
                if (App.SecurityCalls == App.SecurityProtocall.Lock)
                {
                    // The flag and the PIN are written by two separate UPDATE statements.
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SECURITYLOCK = 1");
                    // Single quotes are doubled to keep the PIN inside the SQL literal. For
                    // example, a PIN of 12'4 becomes SET SECURITYLOCKPIN = '12''4'.
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SECURITYLOCKPIN = '" + FirstPinCode.Replace("'", "''") + "'");
                    Toast.MakeText(this, "Security Lock Has Been Added.", ToastLength.Long).Show();
                    Finish();
                }
                else if (App.SecurityCalls == App.SecurityProtocall.Unlock)
                {
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SECURITYLOCK = 0");
                    // Removing the lock clears both the flag and the stored PIN, so a later Unlock
                    // or Open has nothing left to match.
                    App.SmartDatabse.SaveSettings("UPDATE SETTINGS SET SECURITYLOCKPIN = ''");
                    Toast.MakeText(this, "Security Lock Has Been Removed.", ToastLength.Long).Show();
                    Finish();
                }
                else if (App.SecurityCalls == App.SecurityProtocall.Open)
                {
                    // Settings is started before Finish, so pressing back from Settings does not
                    // return to this PIN screen.
                    StartActivity(typeof(Settings));
                    Finish();
                }
            }
        }

        public void ShakeAnimation(Android.Views.View mView)
        {
            // The view is moved along X through offsets of 25, 15 and 6 pixels in both directions,
            // then returns to 0, which leaves it in its original place. The whole shake takes 1000
            // ms.
            ObjectAnimator.OfFloat(mView, "translationX", 0, 25, -25, 25, -25, 15,-15,6,-6,0).SetDuration(1000)
                .Start();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.security_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the Okay item is handled here. Every item, including Okay, still falls through
            // to the base call.
            if(item.ItemId == Resource.Id.SecurityOkay)
            {
                string PinCode = PasswordText.Text;
                // An empty entry is rejected in all modes before any comparison is made.
                if (!string.IsNullOrEmpty(PinCode))
                {
                    if (App.SecurityCalls == App.SecurityProtocall.Lock)
                    {
                        // The first accepted entry is stored, the field is cleared, and the prompt
                        // changes to the confirm stage.
                        if (string.IsNullOrEmpty(FirstPinCode))
                        {
                            FirstPinCode = PinCode;
                            PasswordText.Text = "";
                            SetLockText(2);
                        }
                        else if (string.IsNullOrEmpty(SecondPinCode))
                        {
                            SecondPinCode = PinCode;
                            // If the entries differ, only SecondPinCode is cleared. The first PIN
                            // stays fixed until the activity is left.
                            if(FirstPinCode == SecondPinCode)
                            {
                                SetLockText(3);
                            }
                            else
                            {
                                Toast.MakeText(this, "Pin Does Not Match.", ToastLength.Long).Show();
                                SecondPinCode = "";
                                ShakeAnimation(PasswordText);
                            }
                        }
                    }
                    else if (App.SecurityCalls == App.SecurityProtocall.Unlock)
                    {
                        // This is an exact string comparison, so a leading or trailing space makes
                        // the entry fail.
                        if (App.SmartDatabse.SecurityPassCode == PinCode)
                        {
                            SetLockText(3);
                        }
                        else
                        {
                            Toast.MakeText(this, "Pin Does Not Match.", ToastLength.Long).Show();
                            ShakeAnimation(PasswordText);
                        }
                    }
                    else if (App.SecurityCalls == App.SecurityProtocall.Open)
                    {
                        if (App.SmartDatabse.SecurityPassCode == PinCode)
                        {
                            SetLockText(3);
                        }
                        else
                        {
                            Toast.MakeText(this, "Pin Does Not Match.", ToastLength.Long).Show();
                            ShakeAnimation(PasswordText);
                        }
                    }
                }
                else
                {
                    Toast.MakeText(this, "Please Enter The Pin To Continue.", ToastLength.Long).Show();
                    ShakeAnimation(PasswordText);
                }
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
