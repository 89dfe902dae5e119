// Stand-in for the support library's Android.Support.Design.Widget.Snackbar: a short message at the bottom of the screen
// (of the nearest CoordinatorLayout or the window's content) with an optional action. One shows at a time (a new one
// dismisses the old with DismissEventConsecutive); its duration runs on a timer posted to the main thread and ends with
// DismissEventTimeout (DismissEventManual when its activity was destroyed meanwhile, its view gone with it). The device
// reads Snackbar.Showing and presses its action.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public abstract partial class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        public abstract partial class BaseCallback : Java.Lang.Object
        {
            public const int DismissEventSwipe = 0;
            public const int DismissEventAction = 1;
            public const int DismissEventTimeout = 2;
            public const int DismissEventManual = 3;
            public const int DismissEventConsecutive = 4;
        }
    }

    public sealed partial class Snackbar : BaseTransientBottomBar
    {
        static readonly object Gate = new object();
        static Snackbar showing;

        readonly List<Callback> callbacks = new List<Callback>();
        Action<View> action;

        Snackbar(View view, string text, int duration)
        {
            View = view;
            Text = text;
            Duration = duration;
        }

        /// <summary>The view the snackbar was made from (it shows in that view's window).</summary>
        public View View { get; }

        public string Text { get; private set; }

        public string ActionText { get; private set; }

        public int Duration { get; private set; }

        /// <summary>The activity whose screen shows the snackbar.</summary>
        public Activity Activity => View.Context as Activity;

        public bool IsShown
        {
            get { lock (Gate) return showing == this; }
        }

        /// <summary>The snackbar on the screen, or null.</summary>
        public static Snackbar Showing
        {
            get { lock (Gate) return showing; }
        }

        public static Snackbar Make(View view, string text, int duration)
        {
            if (FindSuitableParent(view) == null)
                throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            return new Snackbar(view, text, duration);
        }

        /// <summary>As Android: the first CoordinatorLayout up from the view, else the window's content, else the top frame.</summary>
        static ViewGroup FindSuitableParent(View view)
        {
            ViewGroup fallback = null;
            while (view != null)
            {
                if (view is CoordinatorLayout coordinator)
                    return coordinator;
                if (view is FrameLayout frame)
                {
                    if (view.Id == Android.Resource.Id.Content)
                        return frame;
                    fallback = frame;
                }
                view = view.Parent as View;
            }
            return fallback;
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            ActionText = string.IsNullOrEmpty(text) || clickHandler == null ? null : text;
            action = clickHandler;
            return this;
        }

        public Snackbar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        public Snackbar AddCallback(Callback callback)
        {
            if (callback != null)
                callbacks.Add(callback);
            return this;
        }

        /// <summary>Milliseconds the snackbar stays, or -1 when it stays until dismissed.</summary>
        int Millis => Duration == LengthIndefinite ? -1 : Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration;

        public void Show() => Device.Post(ShowNow);

        void ShowNow()
        {
            Snackbar previous;
            lock (Gate)
            {
                if (showing == this)
                    return;
                previous = showing;
            }
            previous?.DismissNow(BaseCallback.DismissEventConsecutive);
            lock (Gate) showing = this;
            Device.AddRecord("snackbar", ActionText == null ? Text : Text + " [" + ActionText + "]", this);
            foreach (var callback in callbacks.ToList())
                callback.OnShown(this);
            int millis = Millis;
            if (millis >= 0)
                Device.PostDelayed(() => DismissNow(Activity != null && Activity.IsDestroyed ? BaseCallback.DismissEventManual : BaseCallback.DismissEventTimeout), TimeSpan.FromMilliseconds(millis));
        }

        public void Dismiss() => Device.Post(() => DismissNow(BaseCallback.DismissEventManual));

        /// <summary>The user presses the action: its handler runs, then the snackbar goes with DismissEventAction.</summary>
        public void PerformAction()
        {
            if (!IsShown || action == null)
                throw new InvalidOperationException("The snackbar shows no action");
            Device.Run(PressAction);
        }

        void PressAction()
        {
            if (!IsShown || action == null)
                return;
            action(View);
            DismissNow(BaseCallback.DismissEventAction);
        }

        /// <summary>The user swipes the snackbar away.</summary>
        public void SwipeAway() => Device.Run(() => DismissNow(BaseCallback.DismissEventSwipe));

        void DismissNow(int dismissEvent)
        {
            lock (Gate)
            {
                if (showing != this)
                    return;
                showing = null;
            }
            foreach (var callback in callbacks.ToList())
                callback.OnDismissed(this, dismissEvent);
        }

        public partial class Callback : BaseCallback
        {
            public virtual void OnShown(Snackbar sb) { }

            public virtual void OnDismissed(Snackbar transientBottomBar, int e) { }
        }

        static Snackbar()
        {
            Device.Reset += () => { lock (Gate) showing = null; };
        }
    }
}
