// Stand-in for Mono.Android's Java.Net.URLEncoder: form-encodes text (application/x-www-form-urlencoded).
using System.Text;

namespace Java.Net
{
    public partial class URLEncoder : Java.Lang.Object
    {
        URLEncoder() { }

        /// <summary>Letters, digits and .-*_ stay, a space becomes '+', every other byte of the charset becomes %XX.</summary>
        public static string Encode(string s, string enc)
        {
            if (s == null || enc == null)
                throw new Java.Lang.NullPointerException();
            Encoding encoding;
            try { encoding = Encoding.GetEncoding(enc); }
            catch (System.ArgumentException) { throw new Java.IO.UnsupportedEncodingException(enc); }
            var builder = new StringBuilder();
            foreach (byte b in encoding.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '*' || c == '_')
                    builder.Append(c);
                else if (c == ' ')
                    builder.Append('+');
                else
                    builder.Append('%').Append(b.ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
