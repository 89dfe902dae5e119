// Stands in for the vendor's back office: /__admin/ on any of the server's hosts (or http://127.0.0.1:<port>/__admin/) puts data in and reads it out.
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public static class Admin
    {
        const string Help = @"Smart SMS server stand-in: back office
GET    /__admin/files/<path>        a file of the data folder (messages.json, plans.json, releases.json, offer.txt,
PUT    /__admin/files/<path>          apps.json, accounts.json, sent.json, fcm.json, profiles/<id>.json, www/<host>/...)
DELETE /__admin/files/<path>        (PUT or POST writes the request body there; the next request reads it)
POST   /__admin/account?code=C&credits=N   set the SMS credits of user code C (makes the account)
GET    /__admin/accounts            every account with its credits
GET    /__admin/sent                the messages the SMS gateway accepted
POST   /__admin/release?channel=Version|Beta|Mobile&version=N[&date=&notes=&mobile=&file=]   a new release (and its .apk)
GET    /__admin/profiles            every weblink profile; /__admin/profile?id=N one, with its enquiries
POST   /__admin/enquiry?id=N&name=&mobile=&email=&message=   an enquiry left on profile N
GET    /__admin/fcm                 FCM registrations
GET    /__admin/requests            every request the server has answered, oldest first
";

        public static Response Handle(Store store, Request req)
        {
            var path = req.Path.Substring("/__admin".Length).Trim('/');
            if (path.StartsWith("files/"))
            {
                var relative = path.Substring("files/".Length);
                try
                {
                    switch (req.Method)
                    {
                        case "GET":
                        case "HEAD":
                            var data = store.ReadBytes(relative);
                            return data == null ? Response.NotFound() : new Response { Body = data, ContentType = Vendor.TypeOf(relative) };
                        case "PUT":
                        case "POST":
                            lock (store.Sync) store.WriteBytes(relative, req.Body);
                            return Response.Text("saved " + relative);
                        case "DELETE":
                            lock (store.Sync) store.Delete(relative);
                            return Response.Text("deleted " + relative);
                    }
                }
                catch (ArgumentException ex) { return Response.Text(ex.Message, 400); }
                return Response.Text("method not allowed", 400);
            }
            switch (path.ToLowerInvariant())
            {
                case "":
                    return Response.Text(Help);
                case "account":
                    var code = req["code"];
                    if (string.IsNullOrEmpty(code)) return Response.Text("code is required", 400);
                    if (req["credits"] != "")
                    {
                        if (!int.TryParse(req["credits"], out var credits)) return Response.Text("credits must be a number", 400);
                        Vendor.SetCredits(store, code, credits);
                    }
                    lock (store.Sync) return Response.Json(new JsonObject { ["code"] = code, ["credits"] = Vendor.Credits(store, code) }.ToJsonString());
                case "accounts":
                    return Json(store.ReadJson("accounts.json", new JsonObject()));
                case "sent":
                    return Json(store.ReadJson("sent.json", new JsonArray()));
                case "release":
                    if (!int.TryParse(req["version"], out var version)) return Response.Text("version must be a number", 400);
                    var channel = req["channel"] == "" ? "Version" : req["channel"];
                    return Json(Vendor.AddRelease(store, channel, version, req["date"], req["notes"], req["mobile"], req["file"]));
                case "profiles":
                    return Json(new JsonArray(Weblink.All(store).Select(p => (JsonNode)p).ToArray()));
                case "profile":
                    var profile = Weblink.Load(store, req["id"]);
                    if (profile == null) return Response.NotFound();
                    profile["enquiries"] = Weblink.Enquiries(store, req["id"]);
                    return Json(profile);
                case "enquiry":
                    var enquiry = Weblink.AddEnquiry(store, req["id"], req["name"], req["mobile"], req["email"], req["message"]);
                    return enquiry == null ? Response.NotFound() : Json(enquiry);
                case "fcm":
                    return Json(store.ReadJson("fcm.json", new JsonObject()));
                case "requests":
                    return Response.Text(string.Join("\n", store.Requests) + "\n");
            }
            return Response.NotFound();
        }

        static Response Json(JsonNode node) => Response.Json(node.ToJsonString(Store.JsonOptions));
    }
}
