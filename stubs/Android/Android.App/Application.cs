// Stand-in for Mono.Android's Android.App.Application: the app's process-wide context, made once when the device
// starts the app.
using System;
using Android.Content;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        static Context context;

        public Application() : base((Context)null) { }

        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The running application (made plain when the app names none).</summary>
        public static Context Context
        {
            get
            {
                if (context == null)
                    context = new Application();
                return context;
            }
            internal set { context = value; }
        }

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }
    }
}
