// Stands in for the vendor's service endpoints: message library and plans (smartsms.php), SMS gateway and credits (index.php?route=sms/sms), releases (update.php), offer.txt, AppStore.php, fcmRegister, licence check (api.php) and the plain files of each site.
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public static class Vendor
    {
        public const string DownloadBase = "http://downloads.example/profile/";

        // www.sms-portal.example/profile/smartsms.php?Action=DownloadMessage | DownloadPlanDetails&PlanId=
        public static Response Library(Store store, Request req)
        {
            var action = req["Action"];
            if (action.Equals("DownloadMessage", StringComparison.OrdinalIgnoreCase))
            {
                var list = (JsonArray)store.ReadJson("messages.json", new JsonArray());
                return list.Count == 0 ? Response.Text("") : Response.Json(list.ToJsonString(Store.WireOptions));
            }
            if (action.Equals("DownloadPlanDetails", StringComparison.OrdinalIgnoreCase))
            {
                var plans = (JsonObject)store.ReadJson("plans.json", new JsonObject());
                var plan = plans[req["PlanId"]] ?? new JsonArray();
                return Response.Json(plan.ToJsonString(Store.WireOptions));
            }
            return Response.Text("");
        }

        // index.php?route=sms/sms&message=<BRAND> RT.<Command>,<fields>: SmsCredits and SendMessengerSMS.
        public static Response Gateway(Store store, Request req)
        {
            var message = req["message"];
            var space = message.IndexOf(' ');
            var brand = space > 0 ? message.Substring(0, space) : "";
            var body = message.Substring(space + 1);
            if (!body.StartsWith("RT.")) return Response.Text("00-False|Bad Request");
            var comma = body.IndexOf(',');
            var command = comma < 0 ? body.Substring(3) : body.Substring(3, comma - 3);
            var rest = comma < 0 ? "" : body.Substring(comma + 1);

            if (command.Equals("SmsCredits", StringComparison.OrdinalIgnoreCase))
            {
                var code = Fields(rest, "UserCode")["UserCode"];
                lock (store.Sync) return Response.Text(Credits(store, code).ToString());
            }
            if (command.Equals("SendMessengerSMS", StringComparison.OrdinalIgnoreCase))
            {
                var f = Fields(rest, "UserCode", "SenderId", "MobileNo", "Messagetext", "Type");
                var unicode = f["Type"].Equals("H", StringComparison.OrdinalIgnoreCase);
                var text = f["Messagetext"];
                var parts = unicode ? (text.Length <= 70 ? 1 : (text.Length + 66) / 67) : (text.Length <= 160 ? 1 : (text.Length + 152) / 153);
                lock (store.Sync)
                {
                    var accounts = (JsonObject)store.ReadJson("accounts.json", new JsonObject());
                    if (string.IsNullOrEmpty(f["UserCode"]) || !accounts.ContainsKey(f["UserCode"]))
                        return Response.Text("00-False|Invalid User Code");
                    var credits = Credits(store, f["UserCode"]);
                    if (credits < parts) return Response.Text("00-False|Insufficient Credits");
                    if (string.IsNullOrEmpty(f["MobileNo"]) || string.IsNullOrEmpty(text)) return Response.Text("00-False|Mobile Or Message Missing");
                    accounts[f["UserCode"]] = credits - parts;
                    store.WriteJson("accounts.json", accounts);
                    var sent = (JsonArray)store.ReadJson("sent.json", new JsonArray());
                    var id = sent.Count + 1;
                    sent.Add(new JsonObject
                    {
                        ["id"] = id,
                        ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        ["brand"] = brand,
                        ["usercode"] = f["UserCode"],
                        ["senderid"] = f["SenderId"],
                        ["mobile"] = f["MobileNo"],
                        ["message"] = text,
                        ["type"] = f["Type"],
                        ["parts"] = parts,
                    });
                    store.WriteJson("sent.json", sent);
                    return Response.Text("01-True|" + id);
                }
            }
            return Response.Text("00-False|Unknown Command");
        }

        // "A.x,B.y,C=z": each name is followed by '.' or '='; the value before the last field runs to that field's last mention.
        static Dictionary<string, string> Fields(string text, params string[] names)
        {
            var result = names.ToDictionary(n => n, n => "");
            var position = 0;
            for (var i = 0; i < names.Length; i++)
            {
                var start = text.IndexOf(names[i], position, StringComparison.OrdinalIgnoreCase);
                if (start < 0) continue;
                start += names[i].Length + 1;
                if (start > text.Length) continue;
                var end = text.Length;
                if (i + 1 < names.Length)
                {
                    var marker = "," + names[i + 1];
                    var next = i + 2 == names.Length ? text.LastIndexOf(marker, StringComparison.OrdinalIgnoreCase) : text.IndexOf(marker, start, StringComparison.OrdinalIgnoreCase);
                    if (next >= start) end = next;
                }
                result[names[i]] = text.Substring(start, end - start);
                position = end;
            }
            return result;
        }

        public static int Credits(Store store, string code)
        {
            if (string.IsNullOrEmpty(code)) return 0;
            var accounts = (JsonObject)store.ReadJson("accounts.json", new JsonObject());
            return Store.Int(accounts[code]);
        }

        public static void SetCredits(Store store, string code, int credits)
        {
            lock (store.Sync)
            {
                var accounts = (JsonObject)store.ReadJson("accounts.json", new JsonObject());
                accounts[code] = credits;
                store.WriteJson("accounts.json", accounts);
            }
        }

        // update.php?Action=Version | Beta | Mobile&MobileNo=: "version|download link|release date|notes", or "" when there is none.
        public static Response Update(Store store, Request req)
        {
            var action = req["Action"];
            var mobile = Digits(req["MobileNo"]);
            var releases = ((JsonArray)store.ReadJson("releases.json", new JsonArray())).OfType<JsonObject>()
                .Where(r => (Store.Str(r["channel"]) ?? "").Equals(action, StringComparison.OrdinalIgnoreCase))
                .Where(r => !action.Equals("Mobile", StringComparison.OrdinalIgnoreCase) || (mobile != "" && Digits(Store.Str(r["mobile"])) == mobile))
                .ToList();
            if (releases.Count == 0) return Response.Text("");
            var latest = releases.OrderBy(r => Store.Int(r["version"])).Last();
            string Clean(string s) => (s ?? "").Replace("|", "/");
            return Response.Text(string.Join("|", Store.Int(latest["version"]), Clean(Link(latest)), Clean(Store.Str(latest["date"])), Clean(Store.Str(latest["notes"]))));
        }

        static string Digits(string s)
        {
            var d = new string((s ?? "").Where(char.IsDigit).ToArray());
            return d.Length > 10 ? d.Substring(d.Length - 10) : d;
        }

        static string Link(JsonObject release) => !string.IsNullOrEmpty(Store.Str(release["url"])) ? Store.Str(release["url"]) : DownloadBase + Store.Str(release["file"]);

        public static JsonObject AddRelease(Store store, string channel, int version, string date, string notes, string mobile = null, string file = null)
        {
            var release = new JsonObject
            {
                ["channel"] = channel,
                ["version"] = version,
                ["file"] = string.IsNullOrEmpty(file) ? $"com.example.smartsms.{channel.ToLowerInvariant()}.{version}.apk" : file,
                ["date"] = string.IsNullOrEmpty(date) ? DateTime.Now.ToString("yyyy-MM-dd") : date,
                ["notes"] = notes ?? "",
            };
            if (!string.IsNullOrEmpty(mobile)) release["mobile"] = mobile;
            lock (store.Sync)
            {
                var releases = (JsonArray)store.ReadJson("releases.json", new JsonArray());
                releases.Add(release);
                store.WriteJson("releases.json", releases);
                EnsureApk(store, release);
            }
            return release;
        }

        // The package file a release names, under downloads.example: a zip holding its manifest.
        public static void EnsureApk(Store store, JsonObject release)
        {
            var file = Store.Str(release["file"]);
            if (string.IsNullOrEmpty(file) || !string.IsNullOrEmpty(Store.Str(release["url"]))) return;
            var relative = StaticPath("downloads.example", "/profile/" + file);
            if (store.Exists(relative)) return;
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                using (var w = new StreamWriter(archive.CreateEntry("AndroidManifest.xml").Open()))
                    w.Write($"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"evroren.smartsms\" android:versionCode=\"{Store.Int(release["version"])}\" />\n");
                using (var w = new StreamWriter(archive.CreateEntry("release.txt").Open()))
                    w.Write($"{release["channel"]} {release["version"]} {release["date"]}\n{release["notes"]}\n");
            }
            store.WriteBytes(relative, zip.ToArray());
        }

        // offer.txt on offers.example and vendor-services.example.
        public static Response Offer(Store store, Request req)
        {
            var text = store.ReadText("offer.txt");
            return text == null ? Response.NotFound() : Response.Text(text);
        }

        // AppStore.php/?AppStoreData=<product code>: one {error, Store} per app in apps.json.
        public static Response Apps(Store store, Request req)
        {
            var apps = (JsonArray)store.ReadJson("apps.json", new JsonArray());
            var result = new JsonArray();
            foreach (var app in apps)
                result.Add(new JsonObject { ["error"] = false, ["Store"] = app.DeepClone() });
            return Response.Json(result.ToJsonString(Store.WireOptions));
        }

        // index.php?route=sale/api/fcmRegister&upc=&id=&fcm=
        public static Response FcmRegister(Store store, Request req)
        {
            var token = req["fcm"];
            if (string.IsNullOrEmpty(token)) return Response.Text("false");
            lock (store.Sync)
            {
                var all = (JsonObject)store.ReadJson("fcm.json", new JsonObject());
                var key = req["upc"] + ":" + (string.IsNullOrEmpty(req["id"]) ? token : req["id"]);
                all[key] = new JsonObject { ["upc"] = req["upc"], ["id"] = req["id"], ["fcm"] = token, ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                store.WriteJson("fcm.json", all);
            }
            return Response.Text("true");
        }

        // service.example/profile/api.php?action=licensecheck: nobody may skip the licence check.
        public static Response Licence(Store store, Request req) =>
            req["action"].Equals("licensecheck", StringComparison.OrdinalIgnoreCase)
                ? Response.Json("{\"licensecheck\":\"0\"}")
                : Response.NotFound();

        public static string StaticPath(string host, string path)
        {
            host = host.ToLowerInvariant();
            if (host.StartsWith("www.")) host = host.Substring(4);
            return "www/" + host + "/" + path.TrimStart('/');
        }

        // Any other path: the site's files under www/<host>/ (www. dropped).
        public static Response Static(Store store, Request req)
        {
            if (req.Method != "GET" && req.Method != "HEAD") return Response.NotFound();
            var relative = StaticPath(req.Host, req.Path);
            foreach (var candidate in new[] { relative, relative.TrimEnd('/') + ".html", relative.TrimEnd('/') + "/index.html" })
            {
                byte[] data;
                try { data = store.ReadBytes(candidate); }
                catch (ArgumentException) { return Response.NotFound(); }
                if (data != null) return new Response { Body = data, ContentType = TypeOf(candidate) };
            }
            return Response.NotFound();
        }

        public static string TypeOf(string file) => Path.GetExtension(file).ToLowerInvariant() switch
        {
            ".html" => "text/html; charset=utf-8",
            ".txt" => "text/plain; charset=utf-8",
            ".json" => "application/json; charset=utf-8",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif" => "image/gif",
            ".webp" => "image/webp",
            ".apk" => "application/vnd.android.package-archive",
            ".mp4" => "video/mp4",
            _ => "application/octet-stream",
        };
    }
}
