// Stand-in for Mono.Android's Android.Content.BroadcastReceiver: gets the broadcasts the device delivers to it.
using System;

namespace Android.Content
{
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }

        protected BroadcastReceiver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The result code of the broadcast being delivered (Ok unless the sender gave another).</summary>
        public Android.App.Result ResultCode { get; set; } = Android.App.Result.Ok;

        public abstract void OnReceive(Context context, Intent intent);
    }
}
