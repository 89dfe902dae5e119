// Stand-in for Mono.Android's Android.App.DownloadManager: downloads a URL over HTTP (through the process's proxy
// settings) to the request's file on the device's storage, in the background, then broadcasts DOWNLOAD_COMPLETE.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum DownloadNetwork
    {
        Mobile = 1,
        Wifi = 2,
    }

    public partial class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";

        internal static readonly DownloadManager Instance = new DownloadManager();

        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        static long lastId;

        DownloadManager() { }

        public partial class Request : Java.Lang.Object
        {
            internal readonly Android.Net.Uri Uri;
            internal string Destination;
            internal string Title;
            internal DownloadNetwork AllowedNetworks = DownloadNetwork.Mobile | DownloadNetwork.Wifi;

            /// <summary>Only http and https URLs can be downloaded.</summary>
            public Request(Android.Net.Uri uri)
            {
                if (uri == null)
                    throw new Java.Lang.NullPointerException("uri");
                string scheme = uri.Scheme?.ToLowerInvariant();
                if (scheme != "http" && scheme != "https")
                    throw new Java.Lang.IllegalArgumentException("Can only download HTTP/HTTPS URIs: " + uri);
                Uri = uri;
            }

            public Request SetAllowedNetworkTypes(DownloadNetwork flags)
            {
                AllowedNetworks = flags;
                return this;
            }

            /// <summary>The device never roams, so this changes nothing.</summary>
            public Request SetAllowedOverRoaming(bool allowed) => this;

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            /// <summary>The device has no Downloads app to list it in; every download is in its records.</summary>
            public Request SetVisibleInDownloadsUi(bool isVisible) => this;

            /// <summary>The file subPath in the public folder dirType of shared storage (made when missing).</summary>
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                string folder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, (dirType ?? "").TrimStart('/'));
                if (File.Exists(folder))
                    throw new Java.Lang.IllegalStateException(folder + " already exists and is not a directory");
                Directory.CreateDirectory(folder);
                Destination = Path.Combine(folder, subPath.TrimStart('/'));
                return this;
            }

            /// <summary>The file subPath in the app's external files folder of type dirType.</summary>
            public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath)
            {
                Destination = Path.Combine(context.GetExternalFilesDir(dirType).AbsolutePath, subPath.TrimStart('/'));
                return this;
            }
        }

        /// <summary>Queues the download and gives its id; the file is fetched in the background and
        /// ACTION_DOWNLOAD_COMPLETE (with EXTRA_DOWNLOAD_ID) is broadcast to the app when it ends, done or failed. The
        /// device's connection is Wi-Fi: a request not allowed over Wi-Fi waits for ever.</summary>
        public long Enqueue(Request request)
        {
            if (request == null)
                throw new Java.Lang.NullPointerException("request");
            long id = Interlocked.Increment(ref lastId);
            string target = UniquePath(request.Destination ?? Path.Combine(Device.DataFolder, "data", "com.android.providers.downloads",
                "cache", request.Uri.LastPathSegment ?? "downloadfile"));
            Device.AddRecord("download", "#" + id + (request.Title == null ? "" : " \"" + request.Title + "\"") + " " + request.Uri + " -> " + target, request);
            if ((request.AllowedNetworks & DownloadNetwork.Wifi) == 0)
            {
                Device.AddRecord("download", "#" + id + " waiting for a mobile network");
                return id;
            }
            Device.BeginWork();
            Task.Run(async () =>
            {
                try
                {
                    string outcome;
                    try
                    {
                        outcome = await Fetch(request.Uri.ToString(), target);
                    }
                    catch (Exception e)
                    {
                        outcome = "failed: " + e.Message;
                    }
                    Device.AddRecord("download", "#" + id + " " + outcome);
                    var complete = new Intent(ActionDownloadComplete);
                    complete.SetPackage(Device.PackageName);
                    complete.PutExtra(ExtraDownloadId, id);
                    Device.SendBroadcast(null, complete, Result.Ok);
                }
                finally
                {
                    Device.EndWork();
                }
            });
            return id;
        }

        /// <summary>Fetches the URL into a hidden file beside the target, then moves it in place; a failed one leaves no file.</summary>
        static async Task<string> Fetch(string url, string target)
        {
            if (!Device.Online)
                return "failed: no network";
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            string pending = Path.Combine(Path.GetDirectoryName(target), ".pending-" + Path.GetFileName(target));
            try
            {
                using (var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                        return "failed: HTTP " + (int)response.StatusCode;
                    using (var body = await response.Content.ReadAsStreamAsync())
                    using (var file = File.Create(pending))
                        await body.CopyToAsync(file);
                }
                File.Move(pending, target, true);
                return "done: " + target + " (" + new FileInfo(target).Length + " bytes)";
            }
            finally
            {
                if (File.Exists(pending))
                    File.Delete(pending);
            }
        }

        /// <summary>As Android, a download never overwrites a file: "name-1.ext", "name-2.ext", ... when taken.</summary>
        static string UniquePath(string path)
        {
            if (!File.Exists(path))
                return path;
            string folder = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), extension = Path.GetExtension(path);
            for (int n = 1; ; n++)
            {
                string candidate = Path.Combine(folder, name + "-" + n + extension);
                if (!File.Exists(candidate))
                    return candidate;
            }
        }
    }
}
