// Stands in for the vendor's web servers: starts the proxy on 127.0.0.1 and routes each request to the endpoint the app's URL names.
using System.Text.Json.Nodes;

namespace Server
{
    public static class Program
    {
        public const int DefaultPort = 8877;

        static bool Known(string host) =>
            host.EndsWith(".example", StringComparison.OrdinalIgnoreCase) || host == "127.0.0.1" || host == "localhost";

        /// <summary>Starts the server on 127.0.0.1:port (0 picks a free port) over the data folder (null: a fresh temp folder);
        /// the CA lives in caDir, else in $SMARTSMS_SERVER_CA, else in dataDir/ca, and is made there when missing.</summary>
        public static ServerHandle Start(int port, string dataDir, string caDir = null, TextWriter log = null)
        {
            dataDir ??= Path.Combine(Path.GetTempPath(), "smartsms-server-" + Guid.NewGuid().ToString("N"));
            var store = new Store(dataDir);
            caDir ??= Environment.GetEnvironmentVariable("SMARTSMS_SERVER_CA");
            var ca = new CertificateAuthority(string.IsNullOrEmpty(caDir) ? Path.Combine(store.DataDir, "ca") : caDir);
            var engine = new HttpEngine(port, ca, Known, req =>
            {
                var response = Route(store, req);
                log?.WriteLine($"{req.Method} {req.Url} -> {response.Status}");
                return response;
            });
            return new ServerHandle(engine, store, ca);
        }

        public static Response Route(Store store, Request req)
        {
            var path = req.Path.ToLowerInvariant().TrimEnd('/');
            if (path == "/__admin" || path.StartsWith("/__admin/")) return Admin.Handle(store, req);
            store.Log(req.Method + " " + req.Url);
            switch (path)
            {
                case "/profile/service.php": return Weblink.Service(store, req);
                case "/profile/getcontent.php": return Weblink.Content(store, req);
                case "/profile/blsms.php": return Weblink.Tags(store, req);
                case "/profile/alrovel.php": return Weblink.UpdateImage(store, req);
                case "/profile":
                case "/profile/index.php": return Weblink.Profile(store, req);
                case "/profile/visit.php": return Weblink.Visit(store, req);
                case "/profile/digitalcardeditor.php": return Weblink.CardEditor(store, req);
                case "/profile/smartsms.php": return Vendor.Library(store, req);
                case "/profile/update.php": return Vendor.Update(store, req);
                case "/profile/api.php": return Vendor.Licence(store, req);
                case "/offer.txt": return Vendor.Offer(store, req);
                case "/ptservices/appstore/appstore.php": return Vendor.Apps(store, req);
                case "/index.php":
                    var route = req["route"];
                    if (route == "sms/sms") return Vendor.Gateway(store, req);
                    if (route == "sale/api/fcmRegister") return Vendor.FcmRegister(store, req);
                    return Response.NotFound();
            }
            if (path.StartsWith("/profile/user_profile_images/") || path.StartsWith("/profile/insurance/"))
                return Weblink.Image(store, req);
            return Vendor.Static(store, req);
        }

        public static int Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("SMARTSMS_SERVER_PORT"), out var p) ? p : DefaultPort;
            string data = Environment.GetEnvironmentVariable("SMARTSMS_SERVER_DATA");
            string ca = Environment.GetEnvironmentVariable("SMARTSMS_SERVER_CA");
            bool quiet = false, caOnly = false;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--data": data = args[++i]; break;
                    case "--ca": ca = args[++i]; break;
                    case "--quiet": quiet = true; break;
                    case "--make-ca": caOnly = true; break;
                    default:
                        Console.Error.WriteLine("usage: Server [--port N] [--data DIR] [--ca DIR] [--quiet] [--make-ca]");
                        return 2;
                }
            }
            if (caOnly)
            {
                Console.WriteLine(new CertificateAuthority(ca ?? Path.Combine(data ?? ".", "ca")).PemPath);
                return 0;
            }
            using var server = Start(port, data, ca, quiet ? null : Console.Out);
            Console.WriteLine("PROXY " + server.ProxyUrl);
            Console.WriteLine("DATA " + server.DataDir);
            Console.WriteLine("CA " + server.CaPemPath);
            Console.Out.Flush();
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            return 0;
        }
    }

    /// <summary>A running server: where it listens, its data folder and CA, and the back office in C#.</summary>
    public sealed class ServerHandle : IDisposable
    {
        readonly HttpEngine Engine;
        public Store Store { get; }
        readonly CertificateAuthority Ca;

        internal ServerHandle(HttpEngine engine, Store store, CertificateAuthority ca)
        {
            Engine = engine;
            Store = store;
            Ca = ca;
        }

        public int Port => Engine.Port;
        public string ProxyUrl => "http://127.0.0.1:" + Port;
        public string DataDir => Store.DataDir;
        public string CaPemPath => Ca.PemPath;

        public void SetCredits(string userCode, int credits) => Vendor.SetCredits(Store, userCode, credits);
        public JsonArray SentMessages() => (JsonArray)Store.ReadJson("sent.json", new JsonArray());
        public JsonObject AddRelease(string channel, int version, string date = null, string notes = null, string mobile = null) =>
            Vendor.AddRelease(Store, channel, version, date, notes, mobile);
        public JsonObject Profile(string id) => Weblink.Load(Store, id);
        public JsonArray Enquiries(string id) => Weblink.Enquiries(Store, id);
        public JsonObject AddEnquiry(string id, string name, string mobile, string email, string message) =>
            Weblink.AddEnquiry(Store, id, name, mobile, email, message);
        public JsonObject FcmRegistrations() => (JsonObject)Store.ReadJson("fcm.json", new JsonObject());
        public List<string> Requests => Store.Requests;
        public string ReadFile(string relative) => Store.ReadText(relative);
        public void WriteFile(string relative, string text) { lock (Store.Sync) Store.WriteText(relative, text); }

        public void Stop() => Engine.Stop();
        public void Dispose() => Stop();
    }
}
