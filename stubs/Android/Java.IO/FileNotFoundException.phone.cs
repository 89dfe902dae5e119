// Stand-in for Mono.Android's Java.IO.IOException and FileNotFoundException: what opening a missing file or content
// Uri throws.
namespace Java.IO
{
    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
