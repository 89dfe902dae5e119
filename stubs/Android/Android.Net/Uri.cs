// Stand-in for Mono.Android's Android.Net.Uri: a parsed URI string (content:, file:, tel:, http: ...).
using System;
using System.Text;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;

        /// <summary>
        /// A null string becomes an empty URI in this stub, but Android's Uri.parse throws
        /// NullPointerException.
        /// </summary>
        Uri(string text) { this.text = text ?? ""; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>Appends an already encoded path segment.</summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            string start = baseUri.ToString();
            int query = start.IndexOfAny(new[] { '?', '#' });
            string rest = "";
            if (query >= 0)
            {
                rest = start.Substring(query);
                start = start.Substring(0, query);
            }
            if (!start.EndsWith("/"))
                start += "/";
            return new Uri(start + pathSegment + rest);
        }

        /// <summary>Percent-encodes all but letters, digits and _-!.~'()*, as Android's Uri.encode.</summary>
        public static string Encode(string s)
        {
            if (s == null)
                return null;
            var builder = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "_-!.~'()*".IndexOf(c) >= 0)
                    builder.Append(c);
                else
                    builder.Append('%').Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                int slash = text.IndexOf('/');
                // Here a colon at the start, or one after the first slash, gives no scheme, but
                // Android's Uri takes everything before the first colon as the scheme.
                return colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
            }
        }

        public string SchemeSpecificPart
        {
            get
            {
                string rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
                int hash = rest.IndexOf('#');
                return Decode(hash >= 0 ? rest.Substring(0, hash) : rest);
            }
        }

        string EncodedAuthority
        {
            get
            {
                if (Scheme == null)
                    return null;
                string rest = text.Substring(Scheme.Length + 1);
                if (!rest.StartsWith("//"))
                    return null;
                rest = rest.Substring(2);
                int end = rest.IndexOfAny(new[] { '/', '?', '#' });
                return end >= 0 ? rest.Substring(0, end) : rest;
            }
        }

        public string Authority => Decode(EncodedAuthority);

        public string Host
        {
            get
            {
                string authority = Authority;
                if (authority == null)
                    return null;
                int at = authority.LastIndexOf('@');
                if (at >= 0)
                    authority = authority.Substring(at + 1);
                int port = authority.LastIndexOf(':');
                return port >= 0 && !authority.EndsWith("]") ? authority.Substring(0, port) : authority;
            }
        }

        string EncodedPathPart
        {
            get
            {
                string rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
                if (EncodedAuthority != null)
                    rest = rest.Substring(2 + EncodedAuthority.Length);
                else if (Scheme != null && !rest.StartsWith("/"))
                    return null;
                int end = rest.IndexOfAny(new[] { '?', '#' });
                return end >= 0 ? rest.Substring(0, end) : rest;
            }
        }

        public string Path => Decode(EncodedPathPart);

        public System.Collections.Generic.IList<string> PathSegments
        {
            get
            {
                var list = new System.Collections.Generic.List<string>();
                foreach (var part in (EncodedPathPart ?? "").Split('/'))
                    if (part.Length > 0)
                        list.Add(Decode(part));
                return list;
            }
        }

        public string LastPathSegment
        {
            get
            {
                var segments = PathSegments;
                return segments.Count == 0 ? null : segments[segments.Count - 1];
            }
        }

        string EncodedQuery
        {
            get
            {
                int q = text.IndexOf('?');
                if (q < 0)
                    return null;
                string rest = text.Substring(q + 1);
                int hash = rest.IndexOf('#');
                return hash >= 0 ? rest.Substring(0, hash) : rest;
            }
        }

        public string Query => Decode(EncodedQuery);

        public string GetQueryParameter(string key)
        {
            // Opaque URIs such as mailto:a?x=1 are searched here too, but Android's
            // getQueryParameter throws UnsupportedOperationException for them and
            // NullPointerException for a null key.
            string query = EncodedQuery;
            if (query == null)
                return null;
            foreach (var pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string name = Decode(eq >= 0 ? pair.Substring(0, eq) : pair);
                if (name == key)
                    return eq >= 0 ? Decode(pair.Substring(eq + 1).Replace('+', ' ')) : "";
            }
            return null;
        }

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is Uri other && other.text == text;

        public override int GetHashCode() => text.GetHashCode();
    }
}
