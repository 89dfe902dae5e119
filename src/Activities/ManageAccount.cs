/*
 * Shows and changes the mobile number and PIN through App.Bliss. Once the menu exists, GetDetails
 * fetches a '~'-separated reply on a worker task and fills the two fields; an empty or failed
 * fetch closes the screen. The okay item runs UpdateMobilePin, which checks both fields and sends
 * them with updatePINDetails. ProgressItem serves as both the save item and the busy indicator, so
 * neither method can run before OnCreateOptionsMenu has set it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using BLISSAndroid;
using Android.Content.Res;
using Android.Graphics;
using Java.Text;
using Java.Util;
using Android.Provider;
using Android.Support.V7.Widget;
using System.Threading.Tasks;
using static Android.Widget.Button;
using Android.Views.InputMethods;
using Android.Content;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Account Details")]
    public class ManageAccount : AppCompatActivity
    {
        /// <summary>
        /// Taken from App when the activity object is constructed.
        /// </summary>
        private BlissRegistrationMobile Bliss = App.Bliss;
        private IMenuItem ProgressItem;
        private EditText Mobile, Pin;
        private InputMethodManager imm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ManageAccount);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            Mobile = FindViewById<EditText>(Resource.Id.Mobile);
            Pin = FindViewById<EditText>(Resource.Id.Pin);
        }

        private async void GetDetails()
        {
            try
            {
                ProgressItem.SetActionView(CreateProgress());
                // The call runs on a worker task. The await resumes on the UI thread, so the
                // fields can be set directly afterwards.
                string Response = await Task.Run(() => Bliss.getPINDetails());
                if (!string.IsNullOrEmpty(Response))
                {
                    // The first part is the mobile number and the second is the PIN. Any
                    // exception, whether from the call or from reading these parts, ends in the
                    // catch below.
                    var MobilePin = Response.Split("~");
                    Mobile.Text = MobilePin[0];
                    Pin.Text = MobilePin[1];
                    ProgressItem.SetActionView(null);
                }
                else
                {
                    // An empty reply is reported and the screen closes.
                    Toast.MakeText(this, "Read Error : Not Able To Fetch Data.", ToastLength.Short).Show();
                    Finish();
                }
            }
            catch
            {
                Toast.MakeText(this, "Network Error : Not Able To Fetch Data.", ToastLength.Short).Show();
                Finish();
            }
        }

        private ProgressBar CreateProgress()
        {
            ProgressBar progress = new ProgressBar(this);
            progress.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor("#FFFFFF"));
            return progress;
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ManageAccount, menu);
            ProgressItem = menu.FindItem(Resource.Id.OkayUpload);
            // Fetched here rather than in OnCreate because GetDetails puts a spinner on
            // ProgressItem, which exists only once the menu is inflated.
            GetDetails();
            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Both this id and the cancel item close the screen.
            if (item.ItemId == 16908332 || item.ItemId == Resource.Id.ActionCancle)
                Finish();
            else if (item.ItemId == Resource.Id.OkayUpload)
            {
                UpdateMobilePin();
            }
            return base.OnOptionsItemSelected(item);
        }

        private async void UpdateMobilePin()
        {
            // Checks run in order and stop at the first failure, which focuses that field and
            // shows the error. Only lengths are checked, so a 10-character mobile and a
            // 5-character PIN pass whatever characters they hold.
            if (string.IsNullOrEmpty(Mobile.Text))
            {
                Mobile.RequestFocus();
                Mobile.SetError("Mobile Should Not Be Blank.", null);
            }
            else if (Mobile.Text.Length != 10)
            {
                Mobile.RequestFocus();
                Mobile.SetError("Not A Valid Mobile Number.", null);
            }
            else if (string.IsNullOrEmpty(Pin.Text))
            {
                Pin.RequestFocus();
                Pin.SetError("Pin Should Not Be Blank.", null);
            }
            else if (Pin.Text.Length != 5)
            {
                Pin.RequestFocus();
                Pin.SetError("Pin Should Be Of 5 Digits.", null);
            }
            else
            {
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
                ProgressItem.SetActionView(CreateProgress());
                // Only the reply "true" counts as success; a failed call is reported like GetDetails does.
                try
                {
                    string Response = await Task.Run(()=> Bliss.updatePINDetails(Mobile.Text, Pin.Text));
                    if (Response?.Trim() == "true")
                        Toast.MakeText(this, "Account Details Updated.", ToastLength.Short).Show();
                    else
                        Toast.MakeText(this, "Update Error : Not Able To Update Data.", ToastLength.Short).Show();
                }
                catch
                {
                    Toast.MakeText(this, "Network Error : Not Able To Update Data.", ToastLength.Short).Show();
                }
                ProgressItem.SetActionView(null);
            }
        }
    }
}
