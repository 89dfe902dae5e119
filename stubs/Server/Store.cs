// Stands in for the vendor's databases and file stores: plain files in the server's data folder.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public class Store
    {
        public string DataDir { get; }
        public readonly object Sync = new();
        readonly List<string> RequestLog = new();

        public static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static readonly JsonSerializerOptions WireOptions = new()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public Store(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            Seed();
        }

        public string PathOf(string relative)
        {
            var full = Path.GetFullPath(Path.Combine(DataDir, relative.TrimStart('/')));
            if (!full.StartsWith(DataDir, StringComparison.Ordinal)) throw new ArgumentException("outside the data folder: " + relative);
            return full;
        }

        public bool Exists(string relative) => File.Exists(PathOf(relative));
        public string ReadText(string relative) => Exists(relative) ? File.ReadAllText(PathOf(relative)) : null;
        public byte[] ReadBytes(string relative) => Exists(relative) ? File.ReadAllBytes(PathOf(relative)) : null;

        public void WriteBytes(string relative, byte[] data)
        {
            var full = PathOf(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            var tmp = full + ".tmp";
            File.WriteAllBytes(tmp, data);
            File.Move(tmp, full, true);
        }

        public void WriteText(string relative, string text) => WriteBytes(relative, Encoding.UTF8.GetBytes(text));
        public void Delete(string relative) { if (Exists(relative)) File.Delete(PathOf(relative)); }

        public JsonNode ReadJson(string relative, JsonNode empty)
        {
            var text = ReadText(relative);
            return string.IsNullOrWhiteSpace(text) ? empty : JsonNode.Parse(text);
        }

        public static string Str(JsonNode node) => node?.ToString();
        public static int Int(JsonNode node) => int.TryParse(node?.ToString(), out var n) ? n : 0;

        public void WriteJson(string relative, JsonNode node) => WriteText(relative, node.ToJsonString(JsonOptions) + "\n");

        public void Log(string line)
        {
            lock (RequestLog)
            {
                RequestLog.Add(line);
                File.AppendAllText(PathOf("requests.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line + "\n");
            }
        }

        /// <summary>Every request seen, as "METHOD url", oldest first.</summary>
        public List<string> Requests { get { lock (RequestLog) return new List<string>(RequestLog); } }

        // First start: the default data set, one file at a time, each only when missing.
        void Seed()
        {
            var assembly = typeof(Store).Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith("Seed/")))
            {
                var relative = name.Substring("Seed/".Length);
                if (Exists(relative)) continue;
                using var stream = assembly.GetManifestResourceStream(name);
                using var copy = new MemoryStream();
                stream.CopyTo(copy);
                WriteBytes(relative, copy.ToArray());
            }
            for (var i = 1; i <= 8; i++)
                SeedImage("profile-images/stock_" + i + ".png", i);
            foreach (var message in ((JsonArray)ReadJson("messages.json", new JsonArray())).OfType<JsonObject>())
            {
                var image = Str(message["img_data"]);
                if (!string.IsNullOrEmpty(image)) SeedImage("www/vendorhost.example/profile/sms/image/" + image, image.Length);
            }
            var offer = ReadText("offer.txt");
            if (offer != null && Uri.TryCreate(Str(JsonNode.Parse(offer)?["BLSMS"]?["IMAGEURL"]), UriKind.Absolute, out var banner))
                SeedImage(Vendor.StaticPath(banner.Host, banner.AbsolutePath), 9);
            foreach (var release in ((JsonArray)ReadJson("releases.json", new JsonArray())).OfType<JsonObject>())
                Vendor.EnsureApk(this, release);
            if (!Exists("www/vendorhost.example/profile/SmartSmsHowTo.mp4"))
                WriteBytes("www/vendorhost.example/profile/SmartSmsHowTo.mp4", new byte[] { 0, 0, 0, 0x18, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0, (byte)'i', (byte)'s', (byte)'o', (byte)'m', (byte)'m', (byte)'p', (byte)'4', (byte)'1' });
        }

        void SeedImage(string relative, int shade)
        {
            if (Exists(relative)) return;
            var palette = new[] { (0x1b, 0x31, 0x47), (0x2c, 0x3e, 0x50), (0x16, 0xa0, 0x85), (0x27, 0xae, 0x60), (0x29, 0x80, 0xb9), (0x8e, 0x44, 0xad), (0xf3, 0x9c, 0x12), (0xd3, 0x54, 0x00), (0xc0, 0x39, 0x2b), (0x7f, 0x8c, 0x8d) };
            var (r, g, b) = palette[Math.Abs(shade) % palette.Length];
            WriteBytes(relative, Png.Solid(96, 96, (byte)r, (byte)g, (byte)b));
        }
    }
}
