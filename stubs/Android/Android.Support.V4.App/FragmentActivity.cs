// Stand-in for the support library's Android.Support.V4.App.FragmentActivity: an activity that hosts support fragments
// through its SupportFragmentManager.
using System;
using Android.App;

namespace Android.Support.V4.App
{
    public partial class FragmentActivity : Activity
    {
        FragmentManager fragmentManager;

        public FragmentActivity() { }

        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual FragmentManager SupportFragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));
    }
}
