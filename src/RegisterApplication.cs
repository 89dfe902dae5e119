/*
 * Shows the purchase screen for the app's licence. On creation it asks BlissRegistrationMobile for
 * a price string, fills the original price, final price and discount fields, and labels the buy
 * button for either a new purchase or a renewal. The buy button builds a new or renew payment URL,
 * depending on the mode in the starting intent under NoStringsAttach.AppMode, and opens it in the
 * system-preferred browser. The register-online button leads to registration. The price fetch and
 * online registration both need App.IsInternet to report internet access; without it a toast is
 * shown instead.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using BLISSAndroid;
using System;
using Android.Widget;
using Xamarin.Essentials;

namespace Smart_SMS
{
    [Activity(Label = "Register Application")]
    public class RegisterApplication : AppCompatActivity
    {
        /// <summary>
        /// Set from App.Bliss when the activity is constructed, so both buttons use the
        /// registration client held by App.
        /// </summary>
        BlissRegistrationMobile Bliss = App.Bliss;
        TextView TxtText;
        EditText FinalPrices;
        EditText Discount;
        EditText OriginalPrice;
        /// <summary>
        /// Assigned to the running instance in OnCreate, so code holding this static can reach the
        /// current register screen.
        /// </summary>
        public static Activity RegisterActivity;
        Button btnBuy;
        /// <summary>
        /// Chooses between opening the registration URL in the system browser and starting the
        /// in-app NewRegistration activity. It is fixed at false here, so the register-online
        /// button starts NewRegistration.
        /// </summary>
        readonly bool IsAppWebView = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.RegisterApplication);
            // The up arrow enabled here arrives in OnOptionsItemSelected as
            // Android.Resource.Id.Home.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            RegisterActivity = this;
            btnBuy = FindViewById<Button>(Resource.Id.btnBuy);
            Button btnDownload = FindViewById<Button>(Resource.Id.btnRegisterOnline);
            Button btnSecureBuy = FindViewById<Button>(Resource.Id.btnSecureBuy);
            Button btnDirectDownload = FindViewById<Button>(Resource.Id.btnDirectDownload);
            Button btnDirectSecureBuy = FindViewById<Button>(Resource.Id.btnDirectSecureBuy);
            Button btnAppPrice = FindViewById<Button>(Resource.Id.btnPrice);
            FinalPrices = FindViewById<EditText>(Resource.Id.res1);
            OriginalPrice = FindViewById<EditText>(Resource.Id.txtOriginalPrice);
            Discount = FindViewById<EditText>(Resource.Id.txtEditDiscount);
            TxtText = FindViewById<TextView>(Resource.Id.edittext);

            btnBuy.Click += BtnBuy_Click;
            btnDownload.Click += BtnRegisterOnline_Click;
            // Runs on the UI thread after every view is looked up, because it writes to the price
            // fields and to btnBuy directly.
            FetchPrice();
        }

        private async void BtnRegisterOnline_Click(object sender, EventArgs e)
        {

            if (App.IsInternet == NetworkAccess.Internet)
            {
                if (IsAppWebView)
                {
                    string PreviewLink = Bliss.getRegURL(App.UniqueProductCode, App.MachineId);
                    await Xamarin.Essentials.Browser.OpenAsync(PreviewLink, new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        TitleMode = BrowserTitleMode.Show,
                        PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                        PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80)
                    });
                }
                else
                    this.StartActivity(typeof(Activities.NewRegistration));
            }
            else
                Toast.MakeText(this, "No Internet Connection. Connect To Internet First.", ToastLength.Long).Show();
        }

        private async void BtnBuy_Click(object sender, EventArgs e)
        {
            // A missing extra becomes an empty string, which takes the same new-purchase path as
            // "New".
            string PayMode = this.Intent.GetStringExtra(NoStringsAttach.AppMode)??"";
            string PreviewLink;
            if (PayMode == "New")
                PreviewLink = Bliss.getPaymentURL(App.UniqueProductCode, App.MachineId, "new");
            else if (string.IsNullOrEmpty(PayMode))
                PreviewLink = Bliss.getPaymentURL(App.UniqueProductCode, App.MachineId, "new");
            else
            {
                // For any other mode, the product code comes from the stored details. The string
                // is split on NoStringsAttach.Pipe, its first part is split on
                // NoStringsAttach.Tilde, and the fourth field (index 3) is passed with "renew".
                // Fewer fields than that throw IndexOutOfRangeException, and nothing here catches
                // it.
                string Details = Bliss.getDetails();
                string[] Parts = Details.Split(NoStringsAttach.Pipe, StringSplitOptions.None);
                string[] Key = Parts[0].Split(NoStringsAttach.Tilde, StringSplitOptions.None);
                PreviewLink = Bliss.getPaymentURL(Key[3], App.MachineId, "renew");
            }

            // Uses the same launch options as the register-online path, so both pages open with
            // matching toolbar and control colours.
            await Xamarin.Essentials.Browser.OpenAsync(PreviewLink, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = System.Drawing.Color.FromArgb(27, 49, 71),
                PreferredControlColor = System.Drawing.Color.FromArgb(44, 62, 80)
            });
        }

        private void FetchPrice()
        {
            if (App.IsInternet == NetworkAccess.Internet)
            {
                // The mode can be null here. App.IsRenewalRequired forces the renewal branch
                // whatever the extra says.
                string App_Mode = this.Intent.GetStringExtra(NoStringsAttach.AppMode);

                if (App.IsRenewalRequired)
                    App_Mode = "Renewal";

                // The reply is read as two '|'-separated parts, new then renewal, each holding an
                // original and a final price separated by '~'. A null or empty reply leaves the
                // fields and button text as they are.
                string Price = App.Bliss.getPrice(App.UniqueProductCode, false);

                if (!String.IsNullOrEmpty(Price))
                {
                    string[] PriceParts = Price.Split('|');

                    // Example: with "500~400|300~250" in new mode, the screen shows 500 original,
                    // 400 final and 100 discount. The appended note quotes the renewal final price
                    // of 250.
                    if (String.IsNullOrEmpty(App_Mode) || App_Mode == "New")
                    {
                        string[] FinalPrice = PriceParts[0].Split('~');
                        RunOnUiThread(() => OriginalPrice.Text = App.ConvertToCurrencySymbol(Convert.ToDouble(FinalPrice[0]), false));
                        RunOnUiThread(() => FinalPrices.Text = App.ConvertToCurrencySymbol(Convert.ToDouble(FinalPrice[1]), false));
                        RunOnUiThread(() => Discount.Text = App.ConvertToCurrencySymbol((Convert.ToDouble(FinalPrice[0]) - Convert.ToDouble(FinalPrice[1])), false));

                        string[] RenewalPriceNote = PriceParts[1].Split('~');

                        RunOnUiThread(() => TxtText.Text = TxtText.Text + "\nSmart SMS is a subscription based product. Subscription price after 1 year will be " +
                            App.ConvertToCurrencySymbol(Convert.ToDouble(RenewalPriceNote[1]), false) + " per year.");

                        btnBuy.Text = "BUY NOW";
                    }
                    else
                    {
                        // Renewal mode reads only the second part. With "500~400|300~250" it shows
                        // 300 original, 250 final and a discount of 50.
                        string[] RenewalPriceNote = PriceParts[1].Split('~');
                        RunOnUiThread(() => OriginalPrice.Text = App.ConvertToCurrencySymbol(Convert.ToDouble(RenewalPriceNote[0]), false));
                        RunOnUiThread(() => FinalPrices.Text = App.ConvertToCurrencySymbol(Convert.ToDouble(RenewalPriceNote[1]), false));
                        RunOnUiThread(() => Discount.Text = App.ConvertToCurrencySymbol((Convert.ToDouble(RenewalPriceNote[0]) - Convert.ToDouble(RenewalPriceNote[1])), false));
                        btnBuy.Text = "RENEW NOW";
                    }
                }
            }
            else
                Toast.MakeText(this, "No Internet Connection. Connect To Internet First.", ToastLength.Long).Show();
        }

        /// <summary>
        /// Home is the action-bar up arrow. Finishing closes this screen, and the base handler
        /// still runs afterwards.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();

            return base.OnOptionsItemSelected(item);
        }
    }
}
