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
        public static Looper MainLooper => main;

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

        public Handler(Looper looper)
        {
            if (looper == null)
                throw new NullPointerException("looper");
        }

        public bool Post(Action action)
        {
            Device.Post(action);
            return true;
        }

        public bool Post(IRunnable r)
        {
            Device.Post(r.Run);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Device.PostDelayed(action, TimeSpan.FromMilliseconds(System.Math.Max(0, delayMillis)));
            return true;
        }

        public bool PostDelayed(IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
    }
}
