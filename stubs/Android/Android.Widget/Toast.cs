// Stand-in for Mono.Android's Android.Widget.Toast: a short message the device records (kind "toast").
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public partial class Toast : Java.Lang.Object
    {
        Toast(Context context) { Context = context; }

        public Context Context { get; }

        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        /// <summary>Made on a thread without a looper it throws, as on Android.</summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            if (Android.OS.Looper.MyLooper() == null)
                throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
            return new Toast(context) { Text = text, Duration = duration };
        }

        public virtual void Show() => Device.AddRecord("toast", Text, this);
    }
}
