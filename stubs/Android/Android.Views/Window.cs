// Stand-in for Mono.Android's Android.Views.Window: what an activity or dialog shows, holding its view tree (the decor
// view with the content frame, id android:id/content) and its soft-input mode.
using Android.Content;
using Android.Widget;

namespace Android.Views
{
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

        /// <summary>Lays the window's views out (see LayoutPass); the views ask for it when they change.</summary>
        internal void PerformLayout()
        {
            LayoutPass.Run(DecorView, 0, 0, Device.ScreenWidth, Device.ScreenHeight);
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
