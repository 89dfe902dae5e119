// Stand-in for Mono.Android's Java.IO.UnsupportedEncodingException: a charset name nothing knows (URLEncoder).
namespace Java.IO
{
    public partial class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message) { }
    }
}
