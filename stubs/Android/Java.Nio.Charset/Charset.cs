// Stand-in for Mono.Android's Java.Nio.Charset.Charset and CharsetEncoder: a named character set of .NET's encodings.
using System.Text;

namespace Java.Nio.Charset
{
    public partial class IllegalCharsetNameException : Java.Lang.IllegalArgumentException
    {
        public IllegalCharsetNameException(string charsetName) : base(charsetName) { }
    }

    public partial class UnsupportedCharsetException : Java.Lang.IllegalArgumentException
    {
        public UnsupportedCharsetException(string charsetName) : base(charsetName) { }
    }

    public abstract partial class Charset : Java.Lang.Object
    {
        protected Charset(string canonicalName) { Name = canonicalName; }

        public string Name { get; }

        internal Encoding Encoding { get; private set; }

        /// <summary>The charset of a name ("US-ASCII", "UTF-8", "ISO-8859-1", ...).</summary>
        public static Charset ForName(string charsetName)
        {
            if (string.IsNullOrEmpty(charsetName))
                throw new IllegalCharsetNameException(charsetName);
            Encoding encoding;
            // Names resolve to .NET's encodings, which need not match Java's: "UTF-16" here
            // encodes little-endian with no byte order mark, while Java's UTF-16 encodes
            // big-endian with one.
            try { encoding = Encoding.GetEncoding(charsetName, EncoderFallback.ExceptionFallback, DecoderFallback.ReplacementFallback); }
            catch (System.ArgumentException) { throw new UnsupportedCharsetException(charsetName); }
            return new KnownCharset(encoding.WebName.ToUpperInvariant()) { Encoding = encoding };
        }

        public CharsetEncoder NewEncoder() => new CharsetEncoder(this);

        public override string ToString() => Name;

        sealed class KnownCharset : Charset
        {
            public KnownCharset(string name) : base(name) { }
        }
    }

    public partial class CharsetEncoder : Java.Lang.Object
    {
        internal CharsetEncoder(Charset charset) { Charset = charset; }

        public Charset Charset { get; }
    }
}
