/*
 * Shows the digital card editor page in a WebView for the server id saved in settings. Without
 * that id, the user is sent to Profile instead. The page address comes from
 * App.FinalOpenMessageLink when another screen has set it. Otherwise it is built from the id, and
 * OpenUrl clears the shared link after loading, so it is used only once. WebClientEnquiry passes
 * WhatsApp, phone and mail links to other apps and blanks the view when the main page fails to
 * load.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using Smart_SMS.Database;
using Smart_SMS.HelperClass;
using Android.Webkit;
using Android.Graphics;

namespace Smart_SMS.ServerData
{
    [Activity(Label = "Digital Card")]
    public class DigitalCard : AppCompatActivity
    {
        private WebView EnquiryWeb;
        public TextView HeaderText, FooterText;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.digitalcard);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // An empty ServerId means the profile was never saved, and that decides which branch
            // below runs.
            string DigitalServerId = App.GetSettings("ServerId");
            HeaderText = FindViewById<TextView>(Resource.Id.DigitalHeaderText);
            FooterText = FindViewById<TextView>(Resource.Id.DigitalFooterText);
            HeaderText.Text = "DIGITAL CARD";
            FooterText.Text = "Edit About, Company Details, Solutions You Offer, Testimonail & City On Your Digital Card.";
            if(!string.IsNullOrEmpty(DigitalServerId))
            {
                EnquiryWeb = FindViewById<WebView>(Resource.Id.digitalCardWebPage);
                EnquiryWeb.Settings.JavaScriptEnabled = true;
                // A scale of 100, together with overview mode and a wide viewport, fits the page
                // to the screen width. The zoom controls are hidden.
                EnquiryWeb.SetInitialScale(100);
                EnquiryWeb.Settings.BuiltInZoomControls = false;
                EnquiryWeb.Settings.DisplayZoomControls = false;
                EnquiryWeb.Settings.DefaultZoom = Android.Webkit.WebSettings.ZoomDensity.Far;
                EnquiryWeb.Settings.LoadWithOverviewMode = true;
                EnquiryWeb.Settings.UseWideViewPort = true;
                // Lets http resources load inside an https page.
                EnquiryWeb.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
                // A link left here by another screen takes priority over the default editor
                // address, which carries the server id as its id query value.
                if (string.IsNullOrEmpty(App.FinalOpenMessageLink))
                    App.FinalOpenMessageLink = "https://profile.example/profile/DigitalCardEditor.php?id=" + DigitalServerId;
                OpenUrl(EnquiryWeb, App.FinalOpenMessageLink);
            }
            else
            {
                Toast.MakeText(this, "Update Your Digital Card Profile Once.", ToastLength.Short).Show();
                // Finish after starting Profile keeps this empty screen out of the back stack.
                StartActivity(typeof(Profile));
                Finish();
            }
        }

        private void OpenUrl(WebView EnquiryWeb, string Url)
        {
            // The client is attached before LoadUrl, so the very first navigation already passes
            // through its overrides.
            EnquiryWeb.SetWebViewClient(new WebClientEnquiry());
            EnquiryWeb.LoadUrl(Url);
            // Clearing the shared link here means the next visit falls back to the default editor
            // address.
            App.FinalOpenMessageLink = "";
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        public class WebClientEnquiry : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, Android.Webkit.IWebResourceRequest request)
            {
                string url = request.Url.ToString();
                // The test is a plain substring match anywhere in the URL. Matching links open in
                // a chooser, and returning true stops the WebView from loading them itself.
                if (url.Contains("whatsapp") || url.Contains("tel:") || url.Contains("mailto:"))
                {
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));
                    view.Context.StartActivity(Intent.CreateChooser(intent, "Open With"));
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                // Uses the same test as ShouldOverrideUrlLoading, so the base start handling is
                // skipped for links that were handed to another app.
                if (url.Contains("whatsapp") || url.Contains("tel:") || url.Contains("mailto:"))
                {
                }
                else
                {
                    base.OnPageStarted(view, url, favicon);
                }
            }
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }

            public override void OnReceivedError(WebView view, Android.Webkit.IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                // Only a failed main-frame load replaces the page with about:blank. A failing
                // image or script leaves the page as it is.
                if (request.IsForMainFrame)
                    view.LoadUrl("about:blank");
            }
        }
    }
}
