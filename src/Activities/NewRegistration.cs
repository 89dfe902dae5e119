/*
 * Runs app registration inside a WebView. OnCreate builds the registration URL from the product
 * code and machine id and loads it, and the nested WebClientBuy checks each finished page. When a
 * finished page's URL contains webRegisterSuccess, OnCompleteRegistration registers the license
 * from the URL's s query parameter, refreshes details off the UI thread and restarts the app from
 * SplashActivity. App.IsCheckingRegistration is the shared flag that stops this check from running
 * again once a success page has been handled.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using BLISSAndroid;
using System;
using System.Threading.Tasks;

namespace Smart_SMS.Activities
{

    [Activity(Label = "App Registration")]
    public class NewRegistration : AppCompatActivity
    {
        WebView RegistrationWebView;
        public static Activity Form;
        public BlissRegistrationMobile Bliss = App.Bliss;
        public string RegUrl;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_buyform);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.back_arrow);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Cleared each time this screen opens so the page-finished handler checks pages again;
            // OnCompleteRegistration sets it once a success URL is seen.
            App.IsCheckingRegistration = false;

            RegUrl = Bliss.getRegURL(App.UniqueProductCode, App.MachineId);

            RegistrationWebView = FindViewById<WebView>(Resource.Id.Buywebview);
            RegistrationWebView.Settings.JavaScriptEnabled = true;
            RegistrationWebView.SetInitialScale(100);
            RegistrationWebView.Settings.BuiltInZoomControls = false;
            RegistrationWebView.Settings.DisplayZoomControls = false;
            RegistrationWebView.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;
            RegistrationWebView.Settings.LoadWithOverviewMode = true;
            RegistrationWebView.Settings.UseWideViewPort = true;
            // The success check runs from this client's OnPageFinished, so the client must be
            // attached before the first load.
            RegistrationWebView.SetWebViewClient(new WebClientBuy());
            RegistrationWebView.LoadUrl(RegUrl);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        public class WebClientBuy : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                view.LoadUrl(request.Url.ToString());
                return base.ShouldOverrideUrlLoading(view, request);
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // The flag is read from App rather than from this client, so once a success page
                // starts registration, later page finishes skip it. The new NewRegistration
                // instance is used only to call OnCompleteRegistration, which works from the
                // view's URL and App.Bliss.
                if (!App.IsCheckingRegistration)
                {

                    NewRegistration Buy = new NewRegistration();
                    Buy.OnCompleteRegistration(view);

                }

            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                // The failing page is replaced with an empty document before the error code and
                // description are shown in a toast.
                view.LoadData("", "text/html", "UTF-8");
                Toast.MakeText(view.Context, "Error " + error.ErrorCode + " : " + error.Description, ToastLength.Long).Show();
                base.OnReceivedError(view, request, error);
            }
        }

        public async void OnCompleteRegistration(WebView view)
        {
            var url = view.Url;
            // Any URL containing the marker counts as success; for example, a URL ending in
            // webRegisterSuccess?s=abc passes abc to registerLicense below.
            if (url.IndexOf("webRegisterSuccess") != -1)
            {
                App.IsCheckingRegistration = true;
                Android.Net.Uri regurl = Android.Net.Uri.Parse(url);
                // registerLicense gets the s parameter and an empty second argument, and any reply
                // other than the exact string false is treated as registered.
                if (Bliss.registerLicense (regurl.GetQueryParameter("s"),"") != "false")
                {
                    // refreshDetails runs on a worker thread, and the splash screen is started
                    // only after it has completed.
                    await Task.Run(() => Bliss.refreshDetails());

                    Intent MainPage = new Intent(view.Context, typeof(SplashActivity));
                    // SplashActivity is started together with its parent stack.
                    TaskStackBuilder.Create(view.Context)
                              .AddNextIntentWithParentStack(MainPage)
                              .StartActivities();
                }
            }
        }
    }
}
