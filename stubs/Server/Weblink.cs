// Stands in for the vendor's weblink service: service.php (add, update, fetch), getcontent.php, blsms.php, alrovel.php, the profile page, visit.php and DigitalCardEditor.php, and the profile images.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public static class Weblink
    {
        public static readonly string[] Images = { "image_one", "image_two", "image_three", "image_four", "image_five", "image_six", "image_seven", "image_eight" };
        static readonly string[] Editable = { "name", "mobile", "email", "post", "website", "facebook", "twitter", "linkedin", "instagram", "youtube" };
        static readonly string[] FetchKeys = { "id", "name", "mobile", "email", "post", "photo", "website", "facebook", "instagram", "youtube", "linkedin", "twitter", "image_status", "dateadded", "tempId" };
        static readonly string[] ContentKeys = { "id", "name", "mobile", "email", "website", "post", "photo", "facebook", "instagram", "youtube", "linkedin", "twitter", "image_status", "tag_line", "tag_heading", "tag_sub_heading", "tag_photo", "image_one", "image_two", "image_three", "image_four", "image_five", "image_six", "image_seven", "image_eight", "dateadded" };
        static readonly string[] CardKeys = { "about", "company", "solutions", "testimonial", "city" };
        public const string ImageFolder = "profile-images/";

        static string FileOf(string id) => "profiles/" + id + ".json";
        static string EnquiriesOf(string id) => "profiles/" + id + ".enquiries.json";
        static bool ValidId(string id) => !string.IsNullOrEmpty(id) && id.All(char.IsDigit);

        public static JsonObject Load(Store store, string id) =>
            ValidId(id) && store.Exists(FileOf(id)) ? (JsonObject)store.ReadJson(FileOf(id), new JsonObject()) : null;

        public static List<JsonObject> All(Store store)
        {
            var folder = store.PathOf("profiles");
            if (!Directory.Exists(folder)) return new List<JsonObject>();
            return Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).Where(ValidId)
                .OrderBy(long.Parse).Select(id => Load(store, id)).ToList();
        }

        static JsonObject Pick(JsonObject profile, IEnumerable<string> keys)
        {
            var o = new JsonObject();
            foreach (var k in keys) o[k] = Store.Str(profile[k]) ?? "";
            return o;
        }

        // A Base64 picture from a form: saved among the profile images; null when it is not one.
        static string SavePicture(Store store, string base64, string prefix)
        {
            if (string.IsNullOrWhiteSpace(base64)) return null;
            byte[] data;
            try { data = Convert.FromBase64String(base64.Replace(' ', '+').Trim()); }
            catch (FormatException) { return null; }
            if (data.Length == 0) return null;
            var name = prefix + "_" + DateTime.UtcNow.Ticks + Png.Extension(data);
            store.WriteBytes(ImageFolder + name, data);
            return name;
        }

        // service.php?action=add|update|fetch
        public static Response Service(Store store, Request req)
        {
            var action = req.Query["action"] ?? req["action"];
            lock (store.Sync)
            {
                switch (action.ToLowerInvariant())
                {
                    case "add":
                    {
                        if (string.IsNullOrWhiteSpace(req["name"]) || string.IsNullOrWhiteSpace(req["mobile"])) return Response.Text("failed");
                        var id = (All(store).Select(p => long.Parse(Store.Str(p["id"]))).DefaultIfEmpty(0).Max() + 1).ToString();
                        var profile = new JsonObject { ["id"] = id };
                        foreach (var k in Editable) profile[k] = req[k];
                        var photo = SavePicture(store, req["photo"], "user_" + id);
                        profile["photo"] = photo ?? "";
                        profile["image_status"] = req["flag"] == "" ? "0" : req["flag"];
                        profile["tempId"] = req["webflag"] == "" ? "1" : req["webflag"];
                        foreach (var k in new[] { "tag_line", "tag_heading", "tag_sub_heading", "tag_photo" }) profile[k] = "";
                        for (var i = 0; i < Images.Length; i++) profile[Images[i]] = "stock_" + (i + 1) + ".png";
                        foreach (var k in CardKeys) profile[k] = "";
                        profile["dateadded"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        store.WriteJson(FileOf(id), profile);
                        return Response.Text(id);
                    }
                    case "update":
                    {
                        var profile = Load(store, req["id"]);
                        if (profile == null) return Response.Text("failed");
                        foreach (var k in Editable)
                            if (req.Form[k] != null || req.Query[k] != null) profile[k] = req[k];
                        var photo = SavePicture(store, req["photo"], "user_" + req["id"]);
                        if (photo != null) profile["photo"] = photo;
                        if (req["flag"] != "") profile["image_status"] = req["flag"];
                        if (req["webflag"] != "") profile["tempId"] = req["webflag"];
                        store.WriteJson(FileOf(req["id"]), profile);
                        return Response.Text("success");
                    }
                    case "fetch":
                    {
                        var profile = Load(store, req["serverid"]);
                        return profile == null ? Response.Text("failed") : Response.Json(Pick(profile, FetchKeys).ToJsonString(Store.WireOptions));
                    }
                }
            }
            return Response.Text("failed");
        }

        // getcontent.php/?id=: the profile with its tag texts, tag photo and images one to eight.
        public static Response Content(Store store, Request req)
        {
            var profile = Load(store, req["id"]);
            return profile == null ? Response.Text("failed") : Response.Json(Pick(profile, ContentKeys).ToJsonString(Store.WireOptions));
        }

        // blsms.php?action=UpdateTagLine|UpdateTagHeading|UpdateTagSubHeading|UpdateTagPhoto, form ServerId and Slogan|Heading|SubHeading|Photo.
        public static Response Tags(Store store, Request req)
        {
            var action = req.Query["action"] ?? req["action"];
            lock (store.Sync)
            {
                var id = req["ServerId"];
                var profile = Load(store, id);
                if (profile == null) return Response.Text("Failed");
                switch (action)
                {
                    case "UpdateTagLine": profile["tag_line"] = req["Slogan"]; break;
                    case "UpdateTagHeading": profile["tag_heading"] = req["Heading"]; break;
                    case "UpdateTagSubHeading": profile["tag_sub_heading"] = req["SubHeading"]; break;
                    case "UpdateTagPhoto":
                        var photo = SavePicture(store, req["Photo"], "tag_" + id);
                        if (photo == null) return Response.Text("Failed");
                        profile["tag_photo"] = photo;
                        break;
                    default: return Response.Text("Failed");
                }
                store.WriteJson(FileOf(id), profile);
                return Response.Text("Success");
            }
        }

        // alrovel.php?action=UpdateImage, form ServerId, ImageId (1 to 8, or image_one ... image_eight) and Photo.
        public static Response UpdateImage(Store store, Request req)
        {
            lock (store.Sync)
            {
                var id = req["ServerId"];
                var profile = Load(store, id);
                var which = req["ImageId"];
                var slot = int.TryParse(which, out var n) && n >= 1 && n <= Images.Length ? Images[n - 1]
                    : Images.FirstOrDefault(i => i.Equals(which, StringComparison.OrdinalIgnoreCase));
                if (profile == null || slot == null) return Response.Text("Failed");
                var photo = SavePicture(store, req["Photo"], slot + "_" + id);
                if (photo == null) return Response.Text("Failed");
                profile[slot] = photo;
                store.WriteJson(FileOf(id), profile);
                return Response.Text("Success");
            }
        }

        // /profile/user_profile_images/<file> and /profile/insurance/<file>.
        public static Response Image(Store store, Request req)
        {
            var name = Path.GetFileName(req.Path);
            var data = string.IsNullOrEmpty(name) ? null : store.ReadBytes(ImageFolder + name);
            return data == null ? Response.NotFound() : new Response { Body = data, ContentType = Vendor.TypeOf(name) };
        }

        public static JsonObject AddEnquiry(Store store, string id, string name, string mobile, string email, string message)
        {
            lock (store.Sync)
            {
                if (Load(store, id) == null) return null;
                var list = (JsonArray)store.ReadJson(EnquiriesOf(id), new JsonArray());
                var enquiry = new JsonObject
                {
                    ["id"] = (list.Count + 1).ToString(),
                    ["name"] = name ?? "",
                    ["mobile"] = mobile ?? "",
                    ["email"] = email ?? "",
                    ["message"] = message ?? "",
                    ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                };
                list.Add(enquiry);
                store.WriteJson(EnquiriesOf(id), list);
                return enquiry;
            }
        }

        public static JsonArray Enquiries(Store store, string id) => (JsonArray)store.ReadJson(EnquiriesOf(id), new JsonArray());

        static string E(JsonNode n) => WebUtility.HtmlEncode(Store.Str(n) ?? "");
        static string E(string s) => WebUtility.HtmlEncode(s ?? "");

        static string Page(string title, string body) =>
            "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>" + E(title) + "</title></head>\n<body>\n" + body + "\n</body></html>\n";

        static string Missing => Page("Profile Not Found", "<h1>Profile Not Found</h1>");

        // /profile/?id= on weblink.example and profiles.example: the live weblink; a POST leaves an enquiry.
        public static Response Profile(Store store, Request req)
        {
            var id = req["id"];
            var p = Load(store, id);
            if (p == null) return Response.Html(Missing, 404);
            if (req.Method == "POST")
            {
                if (string.IsNullOrWhiteSpace(req["name"]) || string.IsNullOrWhiteSpace(req["mobile"]))
                    return Response.Html(Page("Enquiry", "<p class=\"error\">Name and mobile are required.</p>"), 400);
                AddEnquiry(store, id, req["name"], req["mobile"], req["email"], req["message"]);
                return Response.Html(Page("Enquiry", "<p>Thank you, " + E(req["name"]) + ". " + E(p["name"]) + " will contact you soon.</p>"));
            }
            var html = new StringBuilder();
            html.Append($"<div class=\"weblink template-{E(p["tempId"])}\" id=\"profile-{E(p["id"])}\">\n");
            if (Store.Str(p["image_status"]) == "0" && !string.IsNullOrEmpty(Store.Str(p["tag_photo"])))
                html.Append($"<img class=\"logo\" src=\"/profile/insurance/{E(p["tag_photo"])}\" alt=\"logo\">\n");
            if (!string.IsNullOrEmpty(Store.Str(p["photo"])))
                html.Append($"<img class=\"photo\" src=\"/profile/user_profile_images/{E(p["photo"])}\" alt=\"photo\">\n");
            html.Append($"<h1 class=\"name\">{E(p["name"])}</h1>\n<h2 class=\"post\">{E(p["post"])}</h2>\n");
            html.Append($"<p class=\"tag-heading\">{E(p["tag_heading"])}</p>\n<p class=\"tag-sub-heading\">{E(p["tag_sub_heading"])}</p>\n<p class=\"tag-line\">{E(p["tag_line"])}</p>\n");
            html.Append("<ul class=\"contact\">\n");
            html.Append($"<li><a href=\"tel:{E(p["mobile"])}\">{E(p["mobile"])}</a></li>\n");
            html.Append($"<li><a href=\"https://api.whatsapp.com/send?phone={E(p["mobile"])}\">WhatsApp</a></li>\n");
            html.Append($"<li><a href=\"mailto:{E(p["email"])}\">{E(p["email"])}</a></li>\n");
            foreach (var k in new[] { "website", "facebook", "twitter", "linkedin", "instagram", "youtube" })
                if (!string.IsNullOrEmpty(Store.Str(p[k]))) html.Append($"<li class=\"{k}\"><a href=\"{E(p[k])}\">{E(p[k])}</a></li>\n");
            html.Append("</ul>\n");
            if (Store.Int(p["tempId"]) >= 2)
            {
                html.Append("<dl class=\"card\">\n");
                foreach (var k in CardKeys) html.Append($"<dt>{k}</dt><dd class=\"{k}\">{E(p[k])}</dd>\n");
                html.Append("</dl>\n");
            }
            html.Append("<div class=\"gallery\">\n");
            foreach (var k in Images)
                if (!string.IsNullOrEmpty(Store.Str(p[k]))) html.Append($"<img class=\"{k}\" src=\"/profile/insurance/{E(p[k])}\" alt=\"{k}\">\n");
            html.Append("</div>\n");
            html.Append($"<form method=\"post\" action=\"/profile/?id={E(p["id"])}\">\n<input name=\"name\" placeholder=\"Name\">\n<input name=\"mobile\" placeholder=\"Mobile\">\n<input name=\"email\" placeholder=\"Email\">\n<textarea name=\"message\" placeholder=\"Message\"></textarea>\n<button type=\"submit\">Send Enquiry</button>\n</form>\n</div>");
            return Response.Html(Page(Store.Str(p["name"]), html.ToString()));
        }

        // visit.php?id=<server id> or id=<server id>_<enquiry id>: the enquiries left on the weblink, newest first.
        public static Response Visit(Store store, Request req)
        {
            var ids = req["id"].Split('_');
            var p = Load(store, ids[0]);
            if (p == null) return Response.Html(Missing, 404);
            var focus = ids.Length > 1 ? ids[1] : "";
            var list = Enquiries(store, ids[0]).OfType<JsonObject>().Reverse().ToList();
            var html = new StringBuilder($"<h1>Enquiries For {E(p["name"])}</h1>\n<p class=\"count\">{list.Count} Enquiries</p>\n<ul class=\"enquiries\">\n");
            foreach (var q in list)
            {
                var mark = Store.Str(q["id"]) == focus ? " selected" : "";
                html.Append($"<li class=\"enquiry{mark}\" id=\"enquiry-{E(q["id"])}\"><b>{E(q["name"])}</b> <span class=\"date\">{E(q["date"])}</span>\n<p>{E(q["message"])}</p>\n");
                html.Append($"<a href=\"https://api.whatsapp.com/send?phone={E(q["mobile"])}\">WhatsApp</a> <a href=\"tel:{E(q["mobile"])}\">{E(q["mobile"])}</a>");
                if (!string.IsNullOrEmpty(Store.Str(q["email"]))) html.Append($" <a href=\"mailto:{E(q["email"])}\">{E(q["email"])}</a>");
                html.Append("</li>\n");
            }
            html.Append("</ul>");
            if (list.Count == 0) html.Append("\n<p class=\"empty\">No Enquiries Yet.</p>");
            return Response.Html(Page("Enquiries", html.ToString()));
        }

        // DigitalCardEditor.php?id=: the card's about, company, solutions, testimonial and city; a POST saves them.
        public static Response CardEditor(Store store, Request req)
        {
            var id = req["id"];
            lock (store.Sync)
            {
                var p = Load(store, id);
                if (p == null) return Response.Html(Missing, 404);
                var saved = "";
                if (req.Method == "POST")
                {
                    foreach (var k in CardKeys)
                        if (req.Form[k] != null) p[k] = req.Form[k];
                    store.WriteJson(FileOf(id), p);
                    saved = "<p class=\"saved\">Your Digital Card Has Been Saved.</p>\n";
                }
                var html = new StringBuilder($"<h1>Digital Card Of {E(p["name"])}</h1>\n{saved}<form method=\"post\" action=\"/profile/DigitalCardEditor.php?id={E(id)}\">\n");
                foreach (var k in CardKeys)
                    html.Append($"<label>{k}<textarea name=\"{k}\">{E(p[k])}</textarea></label>\n");
                html.Append("<button type=\"submit\">Save</button>\n</form>");
                return Response.Html(Page("Digital Card Editor", html.ToString()));
            }
        }
    }
}
