// Stand-in for Mono.Android's Android.Util.Log, AndroidException and AndroidRuntimeException: logcat, written to the device's log.
namespace Android.Util
{
    public static partial class Log
    {
        static int Write(string level, string tag, string msg)
        {
            Device.Logger?.Invoke(level + "/" + tag + ": " + msg);
            // Always 0 here; Android's Log methods return the number of bytes written.
            return 0;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
    }

    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string name) : base(name) { }
    }
}

namespace Android.Util
{
    public partial class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException() { }
        public AndroidRuntimeException(string name) : base(name) { }
    }
}
