// Stand-in for Mono.Android's Android.Views.InputMethods.InputMethodManager: the phone's soft keyboard, shown for a
// field and hidden for a window.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    public sealed partial class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        InputMethodManager() { }

        static View shownFor;

        /// <summary>The field the keyboard is shown for (null when it is hidden, or its screen has gone).</summary>
        public static View KeyboardShownFor
        {
            get
            {
                var view = shownFor;
                if (view == null || !Device.ScreenRoots.Contains(view.RootView))
                    return null;
                return view;
            }
            private set => shownFor = value;
        }

        public bool ShowSoftInput(View view, [Android.Runtime.GeneratedEnum] ShowFlags flags)
        {
            if (view == null || !view.IsAttachedToWindow)
                return false;
            KeyboardShownFor = view;
            return true;
        }

        /// <summary>Hides the keyboard when it is shown for a field of the window the token names.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, [Android.Runtime.GeneratedEnum] HideSoftInputFlags flags)
        {
            var shown = KeyboardShownFor;
            if (shown == null || windowToken == null || shown.WindowToken != windowToken)
                return false;
            KeyboardShownFor = null;
            return true;
        }
    }
}
