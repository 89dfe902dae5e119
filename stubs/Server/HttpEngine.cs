// Stands in for the web servers' front end: an HTTP proxy on 127.0.0.1 that answers absolute-URI requests and CONNECT tunnels (TLS with the local CA) itself.
using System.Collections.Specialized;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace Server
{
    public class Request
    {
        public string Method, Scheme, Host, Path, QueryString, Target;
        public NameValueCollection Query = new(), Form = new();
        public Dictionary<string, string> Headers = new(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = Array.Empty<byte>();

        public string Url => Scheme + "://" + Host + Path + (string.IsNullOrEmpty(QueryString) ? "" : "?" + QueryString);
        public string BodyText => Encoding.UTF8.GetString(Body);
        /// <summary>A form field, else a query value, as PHP's $_REQUEST; "" when absent.</summary>
        public string this[string key] => Form[key] ?? Query[key] ?? "";
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();

        public static Response Text(string text, int status = 200) => new() { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        public static Response Json(string json, int status = 200) => new() { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };
        public static Response Html(string html, int status = 200) => new() { Status = status, ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(html) };
        public static Response NotFound(string what = "Not Found") => Text(what, 404);
    }

    public class HttpEngine
    {
        readonly TcpListener Listener;
        readonly CertificateAuthority Ca;
        readonly Func<Request, Response> Handle;
        readonly Func<string, bool> KnownHost;
        readonly CancellationTokenSource Stopping = new();
        public int Port { get; }

        public HttpEngine(int port, CertificateAuthority ca, Func<string, bool> knownHost, Func<Request, Response> handle)
        {
            Ca = ca;
            Handle = handle;
            KnownHost = knownHost;
            Listener = new TcpListener(IPAddress.Loopback, port);
            Listener.Start();
            Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            _ = AcceptLoop();
        }

        public void Stop()
        {
            Stopping.Cancel();
            Listener.Stop();
        }

        async Task AcceptLoop()
        {
            while (!Stopping.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await Listener.AcceptTcpClientAsync(Stopping.Token); }
                catch { break; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using var _ = client;
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(Stopping.Token);
            timeout.CancelAfter(TimeSpan.FromSeconds(120));
            try
            {
                client.NoDelay = true;
                Stream stream = client.GetStream();
                var req = await ReadRequest(stream, "http", null, timeout.Token);
                if (req == null) return;
                if (req.Method == "CONNECT")
                {
                    var host = req.Target;
                    var colon = host.LastIndexOf(':');
                    if (colon > 0) host = host.Substring(0, colon);
                    if (!KnownHost(host))
                    {
                        await Write(stream, Response.Text("No such host here: " + host, 502), false, timeout.Token);
                        return;
                    }
                    await Ascii(stream, "HTTP/1.1 200 Connection established\r\n\r\n", timeout.Token);
                    using var ssl = new SslStream(stream, false);
                    await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificateSelectionCallback = (s, name) => Ca.For(string.IsNullOrEmpty(name) ? host : name),
                    }, timeout.Token);
                    var inner = await ReadRequest(ssl, "https", host, timeout.Token);
                    if (inner != null) await Write(ssl, Run(inner), inner.Method == "HEAD", timeout.Token);
                }
                else
                    await Write(stream, Run(req), req.Method == "HEAD", timeout.Token);
            }
            catch (Exception) { }
        }

        Response Run(Request req)
        {
            try
            {
                if (!KnownHost(req.Host)) return Response.Text("No such host here: " + req.Host, 502);
                return Handle(req) ?? Response.NotFound();
            }
            catch (Exception ex) { return Response.Text(ex.ToString(), 500); }
        }

        static async Task<string> ReadLine(Stream s, CancellationToken ct)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                if (await s.ReadAsync(one, ct) == 0) return bytes.Count == 0 ? null : Encoding.Latin1.GetString(bytes.ToArray());
                if (one[0] == '\n') break;
                if (one[0] != '\r') bytes.Add(one[0]);
                if (bytes.Count > 65536) throw new InvalidDataException("line too long");
            }
            return Encoding.Latin1.GetString(bytes.ToArray());
        }

        static async Task<byte[]> ReadExact(Stream s, int count, CancellationToken ct)
        {
            var buffer = new byte[count];
            await s.ReadExactlyAsync(buffer, ct);
            return buffer;
        }

        static async Task<Request> ReadRequest(Stream s, string scheme, string tunnelHost, CancellationToken ct)
        {
            var line = await ReadLine(s, ct);
            if (string.IsNullOrEmpty(line)) return null;
            var parts = line.Split(' ');
            if (parts.Length < 3) return null;
            var req = new Request { Method = parts[0].ToUpperInvariant(), Target = parts[1], Scheme = scheme };
            while (!string.IsNullOrEmpty(line = await ReadLine(s, ct)))
            {
                var colon = line.IndexOf(':');
                if (colon > 0) req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (req.Method == "CONNECT") return req;

            var target = req.Target;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var uri = new Uri(target);
                req.Scheme = uri.Scheme;
                req.Host = uri.Host;
                target = uri.PathAndQuery;
            }
            else
            {
                req.Headers.TryGetValue("Host", out var hostHeader);
                req.Host = tunnelHost ?? hostHeader ?? "localhost";
                if (tunnelHost == null && hostHeader != null)
                {
                    req.Host = hostHeader.StartsWith('[') ? hostHeader.Substring(0, hostHeader.IndexOf(']') + 1)
                        : hostHeader.Split(':')[0];
                }
            }
            req.Host = req.Host.ToLowerInvariant();
            var q = target.IndexOf('?');
            req.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            req.QueryString = q < 0 ? "" : target.Substring(q + 1);
            req.Query = HttpUtility.ParseQueryString(req.QueryString);

            if (req.Headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                await Ascii(s, "HTTP/1.1 100 Continue\r\n\r\n", ct);
            if (req.Headers.TryGetValue("Transfer-Encoding", out var te) && te.Contains("chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                while (true)
                {
                    var size = Convert.ToInt32((await ReadLine(s, ct) ?? "0").Split(';')[0].Trim(), 16);
                    if (size == 0) { while (!string.IsNullOrEmpty(await ReadLine(s, ct))) { } break; }
                    body.Write(await ReadExact(s, size, ct));
                    await ReadLine(s, ct);
                }
                req.Body = body.ToArray();
            }
            else if (req.Headers.TryGetValue("Content-Length", out var length) && int.TryParse(length, out var n) && n > 0)
                req.Body = await ReadExact(s, n, ct);

            if (req.Headers.TryGetValue("Content-Type", out var type) && type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                req.Form = HttpUtility.ParseQueryString(req.BodyText);
            return req;
        }

        static Task Ascii(Stream s, string text, CancellationToken ct) => s.WriteAsync(Encoding.ASCII.GetBytes(text), ct).AsTask();

        static async Task Write(Stream s, Response r, bool headOnly, CancellationToken ct)
        {
            var reason = r.Status switch { 200 => "OK", 404 => "Not Found", 400 => "Bad Request", 500 => "Internal Server Error", 502 => "Bad Gateway", _ => "Status" };
            var head = $"HTTP/1.1 {r.Status} {reason}\r\nContent-Type: {r.ContentType}\r\nContent-Length: {r.Body.Length}\r\nConnection: close\r\n\r\n";
            await Ascii(s, head, ct);
            if (!headOnly) await s.WriteAsync(r.Body, ct);
            await s.FlushAsync(ct);
        }
    }
}
