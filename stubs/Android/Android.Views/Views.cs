// Stand-in for Mono.Android's Android.Views basics the app's components need: ContextThemeWrapper, SoftInput.
using System;
using Android.Content;

namespace Android.Views
{
    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base((Context)null) { }

        protected ContextThemeWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>
    /// Unlike Mono.Android's SoftInput, this stub has no MaskState, MaskAdjust or
    /// IsForwardNavigation members.
    /// </summary>
    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48,
    }
}
