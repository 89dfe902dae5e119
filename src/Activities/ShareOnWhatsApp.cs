/*
 * Opens a WhatsApp chat with a typed number by starting a view intent for WhatsApp's send web
 * address. The radio group sets DefWhatsApp, which picks the package the intent is aimed at. The
 * floating button runs the input check and then the launch.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Application = Android.App.Application;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Share On WhatsApp",WindowSoftInputMode =SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class ShareOnWhatsApp : AppCompatActivity, RadioGroup.IOnCheckedChangeListener
    {
        public EditText WhatsAppNo;
        public TextView CountryCode;
        public FloatingActionButton ShareNow;
        public RadioGroup WhatsAppSelector;
        /// <summary>
        /// 1 targets the app named by biz_packagename and 2 the one named by main_packagename. 1 is
        /// used until the user picks the other option.
        /// </summary>
        public int DefWhatsApp = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ShareOnWhatsApp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            WhatsAppNo = FindViewById<EditText>(Resource.Id.WhatsAppNo);
            CountryCode = FindViewById<TextView>(Resource.Id.CountryCode);
            ShareNow = FindViewById<FloatingActionButton>(Resource.Id.ShareNow);
            WhatsAppSelector = FindViewById<RadioGroup>(Resource.Id.WhatsAppSelector);
            WhatsAppSelector.SetOnCheckedChangeListener(this);
            ShareNow.Click += delegate {
                ShareToWhatsAppNow();
            };
        }

        public void ShareToWhatsAppNow()
        {
            // Only blank input and input shorter than 10 characters are rejected; longer input and
            // non-digit characters pass.
            if (string.IsNullOrEmpty(WhatsAppNo.Text))
                WhatsAppNo.Error = "Mobile No Should Not Be Blank.";
            else if (WhatsAppNo.Text.Length < 10)
                WhatsAppNo.Error = "Mobile No Is Not Correct.";
            else
            {
                // The country code text and the number are joined with no separator to form the
                // phone parameter.
                string MobileNo = CountryCode.Text + WhatsAppNo.Text, Url = string.Format("https://api.whatsapp.com/send?phone={0}", MobileNo);
                Intent whatsappIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Url));
                switch (DefWhatsApp)
				{
                    case 1:
                        var biz = GetString(Resource.String.biz_packagename);
                        // The intent is tied to the package only when that package is installed.
                        // Otherwise it stays open, and Android picks any app that can view the
                        // address.
                        if (App.IsPackageInstalled(biz, Android.App.Application.Context.PackageManager))
                        {
                            whatsappIntent.SetPackage(biz);
                        }
                        break;
                    case 2:
                        var main = GetString(Resource.String.main_packagename);
                        if (App.IsPackageInstalled(main, Android.App.Application.Context.PackageManager))
                        {
                            whatsappIntent.SetPackage(main);
                        }
                        break;
                    default:
                        break;
                }
                // The activity is started in a new task.
                whatsappIntent.AddFlags(ActivityFlags.NewTask);
                StartActivity(whatsappIntent);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // Any other id leaves DefWhatsApp unchanged.
            switch (checkedId)
            {
                case (Resource.Id.WhatsAppBusiness):
                    DefWhatsApp = 1;
                    break;
                case (Resource.Id.WhatsAppMessenger):
                    DefWhatsApp = 2;
                    break;
                default:
                    break;
            }
        }
    }
}
