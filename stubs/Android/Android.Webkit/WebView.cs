// Stand-in for Mono.Android's Android.Webkit: WebView, its settings and client. A load is recorded, fetched over HTTP and
// told to the client as on Android (started, error, finished); nothing is rendered, the page's text and links can be read.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Io = -7,
        Timeout = -8,
        UnsupportedScheme = -10,
        FailedSslHandshake = -11,
        BadUrl = -12,
    }

    public partial class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }

        public enum ZoomDensity
        {
            Far = 150,
            Medium = 100,
            Close = 75,
        }

        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public ZoomDensity DefaultZoom { get; set; } = ZoomDensity.Medium;
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;
        /// <summary>
        /// The user agent is this fixed text; on Android the default reflects the device and its
        /// WebView build.
        /// </summary>
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 9; Stand-in Phone) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/74.0.3729.136 Mobile Safari/537.36";
    }

    public partial interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        bool IsRedirect { get; }
    }

    sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public Android.Net.Uri Url { get; set; }
        public bool IsForMainFrame { get; set; } = true;
        public bool IsRedirect { get; set; }
    }

    public partial class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public ClientError ErrorCode { get; }

        public string Description { get; }
    }

    /// <summary>What the app is told of a web view's loads; the defaults do what Android's do (nothing).</summary>
    public partial class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }

        /// <summary>Android's default asks the older form with the URL text.</summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url?.ToString());

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            if (request.IsForMainFrame)
                OnReceivedError(view, error.ErrorCode, error.Description, request.Url?.ToString());
        }

        public virtual void OnReceivedError(WebView view, [Android.Runtime.GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
    }

    public partial class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { Focusable = true; }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }

        protected WebView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

        int loadNumber;

        public WebSettings Settings { get; } = new WebSettings();

        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client ?? new WebViewClient();

        /// <summary>The page shown (or being loaded).</summary>
        public string Url { get; private set; }

        public string Title { get; private set; }

        /// <summary>The HTML of the page shown (null while none).</summary>
        public string PageHtml { get; private set; }

        /// <summary>The HTTP status of the page shown (0 when it came from no server).</summary>
        public int PageStatus { get; private set; }

        public int InitialScale { get; private set; }

        public void SetInitialScale(int scaleInPercent) => InitialScale = scaleInPercent;

        public void LoadUrl(string url)
        {
            int number = ++loadNumber;
            Device.AddRecord("webview", url, this);
            Device.Post(() => Start(url, number));
        }

        /// <summary>Shows the given page text in place of what was loaded (a data: URL).</summary>
        public void LoadData(string data, string mimeType, string encoding)
        {
            int number = ++loadNumber;
            // The encoding argument is ignored, so base64 data is not decoded, unlike Android's
            // LoadData, which decodes the data when the encoding is "base64".
            string url = "data:" + (mimeType ?? "text/html") + "," + data;
            Device.Post(() => Start(url, number));
        }

        /// <summary>
        /// The device taps a link on the page: the client may take it (ShouldOverrideUrlLoading); else it loads here.
        /// Returns true when the client took it.
        /// </summary>
        public bool FollowLink(string url)
        {
            var request = new WebResourceRequest { Url = Android.Net.Uri.Parse(url) };
            if (WebViewClient.ShouldOverrideUrlLoading(this, request))
                return true;
            LoadUrl(url);
            return false;
        }

        /// <summary>The links (href) of the page shown.</summary>
        public IList<string> Links
        {
            get
            {
                var links = new List<string>();
                if (PageHtml != null)
                    foreach (Match match in Regex.Matches(PageHtml, "href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase))
                        links.Add(Absolute(WebUtility.HtmlDecode(match.Groups[1].Value)));
                return links;
            }
        }

        /// <summary>The text of the page shown, without its markup.</summary>
        public string PageText
        {
            get
            {
                if (PageHtml == null)
                    return "";
                string text = Regex.Replace(PageHtml, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                text = Regex.Replace(text, "<[^>]+>", " ");
                return Regex.Replace(WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
            }
        }

        string Absolute(string link)
        {
            if (Url != null && System.Uri.TryCreate(Url, UriKind.Absolute, out var page) && (page.Scheme == "http" || page.Scheme == "https")
                && System.Uri.TryCreate(page, link, out var absolute))
                return absolute.ToString();
            return link;
        }

        void Start(string url, int number)
        {
            if (number != loadNumber)
                return;
            Url = url;
            PageHtml = null;
            PageStatus = 0;
            WebViewClient.OnPageStarted(this, url, null);
            string scheme = url.Contains(":") ? url.Substring(0, url.IndexOf(':')).ToLowerInvariant() : "";
            if (scheme == "about" || scheme == "data")
            {
                // A data: URL's page is the text after its first comma, taken as is. Android
                // percent-decodes that text, and decodes it as base64 when the URL says so.
                Finish(url, number, url == "about:blank" ? "" : url.Substring(url.IndexOf(',') + 1), 0);
                return;
            }
            if (scheme != "http" && scheme != "https")
            {
                Fail(url, number, ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME");
                return;
            }
            Device.BeginWork();
            Task.Run(async () =>
            {
                try
                {
                    string current = url;
                    // Redirects are followed for at most 10 hops before the load fails with
                    // ERR_TOO_MANY_REDIRECTS; Chromium allows 20. Only GET is sent, with the
                    // User-Agent header as its one set header.
                    for (int hop = 0; hop < 10; hop++)
                    {
                        using (var request = new HttpRequestMessage(HttpMethod.Get, current))
                        {
                            request.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
                            using (var response = await Http.SendAsync(request))
                            {
                                int status = (int)response.StatusCode;
                                if (status >= 300 && status < 400 && response.Headers.Location != null)
                                {
                                    string next = new System.Uri(new System.Uri(current), response.Headers.Location).ToString();
                                    bool taken = Device.Run(() => number == loadNumber && WebViewClient.ShouldOverrideUrlLoading(this, new WebResourceRequest { Url = Android.Net.Uri.Parse(next), IsRedirect = true }));
                                    if (taken)
                                        return;
                                    current = next;
                                    continue;
                                }
                                string body = await response.Content.ReadAsStringAsync();
                                Device.Post(() =>
                                {
                                    Url = current;
                                    Finish(current, number, body, status);
                                });
                                return;
                            }
                        }
                    }
                    Device.Post(() => Fail(url, number, ClientError.Unknown, "net::ERR_TOO_MANY_REDIRECTS"));
                }
                catch (HttpRequestException e) when (e.InnerException is System.Net.Sockets.SocketException socket && socket.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound)
                {
                    Device.Post(() => Fail(url, number, ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED"));
                }
                catch (HttpRequestException e) when (e.InnerException is System.Security.Authentication.AuthenticationException)
                {
                    Device.Post(() => Fail(url, number, ClientError.FailedSslHandshake, "net::ERR_SSL_PROTOCOL_ERROR"));
                }
                catch (TaskCanceledException)
                {
                    Device.Post(() => Fail(url, number, ClientError.Timeout, "net::ERR_TIMED_OUT"));
                }
                catch (Exception)
                {
                    // Any other failure, such as a reset connection or a bad response, is reported
                    // here as a refused connection. Android reports the specific error.
                    Device.Post(() => Fail(url, number, ClientError.Connect, "net::ERR_CONNECTION_REFUSED"));
                }
                finally
                {
                    Device.EndWork();
                }
            });
        }

        void Fail(string url, int number, ClientError code, string description)
        {
            if (number != loadNumber)
                return;
            var request = new WebResourceRequest { Url = Android.Net.Uri.Parse(url) };
            WebViewClient.OnReceivedError(this, request, new WebResourceError(code, description));
            if (number != loadNumber)
                return;
            Finish(url, number, null, 0);
        }

        void Finish(string url, int number, string html, int status)
        {
            if (number != loadNumber)
                return;
            PageHtml = html;
            PageStatus = status;
            var title = html == null ? null : Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Title = title != null && title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : url;
            WebViewClient.OnPageFinished(this, url);
        }

        public override string ToString() => base.ToString() + " " + Url;
    }
}
