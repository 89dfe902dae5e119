// Stand-in for Mono.Android's Android.Views.Window: what an activity or dialog shows, holding its view tree (the decor
// view with the content frame, id android:id/content) and its soft-input mode.
using System;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        DrawsSystemBarBackgrounds = -2147483648,
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        Secure = 8192,
        ShowWhenLocked = 524288,
        TurnScreenOn = 2097152,
        DismissKeyguard = 4194304,
    }

    public partial class Window : Java.Lang.Object
    {
        sealed class WindowToken : Java.Lang.Object, Android.OS.IBinder
        {
        }

        public Window(Context context)
        {
            Context = context;
            var decor = new FrameLayout(context);
            decor.AttachedWindow = this;
            var content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            DecorView = decor;
            ContentParent = content;
        }

        public Context Context { get; }

        /// <summary>The topmost view of the window.</summary>
        public View DecorView { get; }

        /// <summary>The frame the content view goes in (android:id/content).</summary>
        public ViewGroup ContentParent { get; }

        internal Android.OS.IBinder Token { get; } = new WindowToken();

        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode([Android.Runtime.GeneratedEnum] SoftInput mode) => SoftInputMode = mode;

        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags([Android.Runtime.GeneratedEnum] WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags([Android.Runtime.GeneratedEnum] WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags([Android.Runtime.GeneratedEnum] WindowManagerFlags flags, [Android.Runtime.GeneratedEnum] WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void SetContentView(View view)
        {
            ContentParent.RemoveAllViews();
            ContentParent.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetContentView(int layoutResID)
        {
            ContentParent.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, ContentParent, true);
        }

        public View FindViewById(int id) => DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);

        /// <summary>The view holding the focus in the window, null when none does.</summary>
        public View CurrentFocus => DecorView.FindFocus();

        public Android.Graphics.Drawables.Drawable BackgroundDrawable { get; private set; }

        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) => BackgroundDrawable = drawable;

        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawable = Android.Graphics.Drawables.Drawable.FromResource(Context, resId);

        public void SetLayout(int width, int height)
        {
            DecorView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
        }

        /// <summary>Lays the window's views out (see LayoutPass); the views ask for it when they change.</summary>
        internal void PerformLayout()
        {
            var wanted = DecorView.LayoutParameters;
            int width = wanted != null && wanted.Width > 0 ? wanted.Width : Device.ScreenWidth;
            int height = wanted != null && wanted.Height > 0 ? wanted.Height : Device.ScreenHeight;
            LayoutPass.Run(DecorView, 0, 0, width, height);
        }

        /// <summary>Whether a window of its own (a dialog's) is on the screen.</summary>
        public bool IsShowing { get; private set; }

        /// <summary>A dialog puts its window on the screen (above the activity) and takes it off again.</summary>
        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            lock (Device.ShownWindowsList)
                Device.ShownWindowsList.Add(this);
            DecorView.RequestLayout();
        }

        public void Hide()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            lock (Device.ShownWindowsList)
                Device.ShownWindowsList.Remove(this);
        }
    }
}
