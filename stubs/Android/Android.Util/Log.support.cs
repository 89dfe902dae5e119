// Stand-in for Mono.Android's Android.Util.Log: the warning and error levels the support library's stand-ins log at.
namespace Android.Util
{
    public static partial class Log
    {
        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }
}
