// Stand-in for Mono.Android's Android.Views.WindowManagerBadTokenException (WindowManager.BadTokenException): a dialog
// shown without a running activity to show over.
namespace Android.Views
{
    public partial class WindowManagerBadTokenException : Android.Util.AndroidRuntimeException
    {
        public WindowManagerBadTokenException() { }

        public WindowManagerBadTokenException(string message) : base(message) { }
    }
}
