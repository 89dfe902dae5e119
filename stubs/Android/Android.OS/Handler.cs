// Stand-in for Mono.Android's Android.OS.Handler and Looper: queue work on the device's main thread.
using System;
using Java.Lang;

namespace Android.OS
{
    public sealed partial class Looper : Java.Lang.Object
    {
        Looper() { }

        static readonly Looper main = new Looper();

        /// <summary>The looper of the device's main thread (the only thread with one).</summary>
        public static Looper MyLooper() => Device.IsMainThread ? main : null;
    }

    public partial class Handler : Java.Lang.Object
    {
        /// <summary>A handler on the current thread's looper; a thread without one throws, as on Android.</summary>
        public Handler()
        {
            if (Looper.MyLooper() == null)
                throw new RuntimeException("Can't create handler inside thread " + Java.Lang.Thread.CurrentThread() + " that has not called Looper.prepare()");
        }

        public bool PostDelayed(IRunnable r, long delayMillis)
        {
            Device.PostDelayed(r.Run, TimeSpan.FromMilliseconds(System.Math.Max(0, delayMillis)));
            return true;
        }
    }
}
