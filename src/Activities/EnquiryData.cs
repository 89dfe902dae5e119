/*
 * Opens a web page in a WebView for the server id stored in App settings, or the link held in
 * App.FinalOpenMessageLink when one is set. Without a server id, it sends the user to Profile and
 * closes. WebClientEnquiry hands whatsapp, tel: and mailto: links to other apps through a chooser
 * and lets the WebView load everything else. The shared link is cleared after each load, so a
 * later visit falls back to the default page.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Webkit;
using Android.Views;
using Android.Widget;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Enquiry Data")]
    public class EnquiryData : AppCompatActivity
    {
        private WebView EnquiryWeb;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.EnquiryData);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            string ServerId = App.GetSettings("ServerId");
            if (!string.IsNullOrEmpty(ServerId))
            {
                EnquiryWeb = FindViewById<WebView>(Resource.Id.EnquiryWeb);
                // Scripts run, the page is laid out at its wide viewport and zoomed out to fit the
                // screen, and the zoom controls are hidden. Mixed content lets a secure page load
                // insecure resources.
                EnquiryWeb.Settings.JavaScriptEnabled = true;
                EnquiryWeb.SetInitialScale(100);
                EnquiryWeb.Settings.BuiltInZoomControls = false;
                EnquiryWeb.Settings.DisplayZoomControls = false;
                EnquiryWeb.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;
                EnquiryWeb.Settings.LoadWithOverviewMode = true;
                EnquiryWeb.Settings.UseWideViewPort = true;
                EnquiryWeb.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
                // A link left in App by another screen takes precedence over the default page
                // built from ServerId.
                if (string.IsNullOrEmpty(App.FinalOpenMessageLink))
                App.FinalOpenMessageLink = "https://smsportal.example/profile/visit.php?id=" + ServerId;
                OpenUrl(EnquiryWeb, App.FinalOpenMessageLink);
            }
            else
            {
                Toast.MakeText(this, "Update Your Weblink Profile Once.", ToastLength.Short).Show();
                StartActivity(typeof(Profile));
                Finish();
            }
        }

        private void OpenUrl(WebView EnquiryWeb, string Url)
        {
            EnquiryWeb.SetWebViewClient(new WebClientEnquiry());
            EnquiryWeb.LoadUrl(Url);
            // Cleared right after loading, so a link is used only once.
            App.FinalOpenMessageLink = "";
        }

        public class WebClientEnquiry : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                string RequestedLink = request.Url.ToString();
                // Contains matches the text anywhere in the URL, so a page link that merely
                // includes whatsapp in its path or query also goes to the chooser. Returning true
                // stops the WebView from loading the URL; returning false lets it load.
                if (RequestedLink.Contains("whatsapp") || RequestedLink.Contains("tel:") || RequestedLink.Contains("mailto:"))
                {
                    Android.Content.Intent IntentUrl = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));
                    view.Context.StartActivity(Android.Content.Intent.CreateChooser(IntentUrl, "Open With"));
                    return true;
                }
                else
                    return false;
            }
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                // URLs that match the same tests skip the base handler; all others pass through to
                // it.
                if (url.Contains("whatsapp") || url.Contains("tel:") || url.Contains("mailto:"))
                {
                }
                else
                    base.OnPageStarted(view, url, favicon);
            }
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                // When the page itself fails to load it is replaced with a blank page, so no error
                // page is left showing; a failed image or script leaves the page.
                if (request.IsForMainFrame)
                    view.LoadUrl("about:blank");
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
    }
}
