// Stand-in for Mono.Android's Android.Views.View: a piece of the screen keeping its state (id, visibility, enabled,
// tags, focus, frame) and its listeners, which the device's taps, long presses and touches fire.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public partial interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        /// <summary>
        /// The defStyleAttr and defStyleRes arguments are ignored in this stub, so no theme or
        /// style attributes are applied. Android resolves them as default attribute values.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
            Context = context;
            if (attrs != null)
                ReadViewAttributes(attrs);
        }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; private set; }

        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.App.Application.Context.Resources;

        /// <summary>
        /// Only id, visibility, enabled, clickable, focusable, tag and background are read here.
        /// Attributes such as padding, alpha or minHeight are ignored, while Android applies them.
        /// </summary>
        void ReadViewAttributes(IAttributeSet attrs)
        {
            string id = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "id");
            if (id != null)
                Id = LayoutInflater.ResolveId(id);
            switch (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "visibility"))
            {
                case "invisible": visibility = ViewStates.Invisible; break;
                case "gone": visibility = ViewStates.Gone; break;
            }
            enabled = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "enabled", true);
            Clickable = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "clickable", Clickable);
            Focusable = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "focusable", Focusable);
            string tag = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "tag");
            if (tag != null)
                Tag = Android.Content.Res.Resources.Resolve(tag);
            int background = attrs.GetAttributeResourceValue(LayoutInflater.AndroidNamespace, "background", 0);
            if (background != 0)
                backgroundResource = background;
        }

        /// <summary>A button (Button, ImageButton) takes clicks and focus unless its attributes say otherwise.</summary>
        private protected void MakeButton(IAttributeSet attrs = null)
        {
            Clickable = attrs?.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "clickable", true) ?? true;
            Focusable = attrs?.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "focusable", true) ?? true;
        }

        #region State

        /// <summary>The view's id (NoId when it has none).</summary>
        public virtual int Id { get; set; } = NoId;

        public virtual Java.Lang.Object Tag { get; set; }

        readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();

        public virtual Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var tag) ? tag : null;

        public virtual void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        ViewStates visibility = ViewStates.Visible;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value)
                    return;
                visibility = value;
                if (value != ViewStates.Visible && HasFocus)
                    ClearFocus();
                OnVisibilityChanged(this, value);
                RequestLayout();
            }
        }

        protected virtual void OnVisibilityChanged(View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility) { }

        /// <summary>True when the view and every view above it are visible.</summary>
        public bool IsShown
        {
            get
            {
                for (View view = this; view != null; view = view.Parent as View)
                    if (view.Visibility != ViewStates.Visible)
                        return false;
                return true;
            }
        }

        bool enabled = true;

        public virtual bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                if (!value && IsFocused)
                    ClearFocus();
            }
        }

        public virtual bool Clickable { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool FocusableInTouchMode { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool Pressed { get; set; }

        public virtual float Alpha { get; set; } = 1f;

        public virtual float ScaleX { get; set; } = 1f;

        public virtual float ScaleY { get; set; } = 1f;

        public virtual float TranslationX { get; set; }

        public virtual float TranslationY { get; set; }

        public virtual bool VerticalScrollBarEnabled { get; set; } = true;

        #endregion

        #region Tree

        public IViewParent Parent { get; internal set; }

        /// <summary>The topmost view of the tree this view is in.</summary>
        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        protected internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>The window the tree is shown in (set on the topmost view when a window holds it).</summary>
        internal Window AttachedWindow;

        public bool IsAttachedToWindow => RootView.AttachedWindow != null;

        /// <summary>The token of the window the view is shown in; null when it is in none.</summary>
        public Android.OS.IBinder WindowToken => RootView.AttachedWindow?.Token;

        #endregion

        #region Frame (no layout is computed: the frame is what the app or the screen sets)

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            int oldWidth = Width, oldHeight = Height;
            Left = l; Top = t; Right = r; Bottom = b;
            if (changed && (oldWidth != Width || oldHeight != Height))
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        /// <summary>Where the view is on the screen: its frame offset by every view above it.</summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            // No parent's scroll offset is subtracted and the window's own position on the screen
            // is not added, unlike Android. Each translation is also truncated to whole pixels per
            // view before it is summed.
            for (View view = this; view != null; view = view.Parent as View)
            {
                x += view.Left + (int)view.TranslationX;
                y += view.Top + (int)view.TranslationY;
            }
            location[0] = x;
            location[1] = y;
        }

        /// <summary>Nothing is drawn: the view's state is what the screen shows.</summary>
        public virtual void Invalidate() { }

        /// <summary>
        /// Only OnDraw is called. Android's Draw also paints the background and scroll bars, and it
        /// draws the children through dispatchDraw.
        /// </summary>
        public virtual void Draw(Android.Graphics.Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }

        /// <summary>Asks for a layout pass of the window the view is in, on the next turn of the main thread.</summary>
        public virtual void RequestLayout() => RootView.ScheduleLayout();

        bool layoutPending;

        void ScheduleLayout()
        {
            if (AttachedWindow == null || layoutPending)
                return;
            layoutPending = true;
            Device.Post(() =>
            {
                layoutPending = false;
                AttachedWindow?.PerformLayout();
            });
        }

        internal void PerformFinishInflate() => OnFinishInflate();

        /// <summary>Called when the view and its children have been made from XML.</summary>
        protected virtual void OnFinishInflate() { }

        #endregion

        #region Background

        int backgroundResource;
        Drawable background;

        public virtual Drawable Background
        {
            get
            {
                if (background == null && backgroundResource != 0)
                    background = Drawable.FromResource(Context, backgroundResource);
                return background;
            }
            set { background = value; backgroundResource = 0; }
        }

        public virtual void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);

        #endregion

        #region Listeners and events

        internal IOnClickListener onClickListener;
        internal IOnTouchListener onTouchListener;

        public virtual void SetOnClickListener(IOnClickListener l)
        {
            if (!Clickable)
                Clickable = true;
            onClickListener = l;
        }

        public virtual void SetOnTouchListener(IOnTouchListener l) => onTouchListener = l;

        public bool HasOnClickListeners => onClickListener != null;

        // As in Xamarin: an event's handlers share one listener object; setting another listener drops them.
        public event EventHandler Click
        {
            add => Implementor<ClickImplementor>(onClickListener, SetOnClickListener).Handlers += value;
            remove => (onClickListener as ClickImplementor)?.Handlers -= value;
        }

        public event EventHandler<TouchEventArgs> Touch
        {
            add => Implementor<TouchImplementor>(onTouchListener, SetOnTouchListener).Handlers += value;
            remove => (onTouchListener as TouchImplementor)?.Handlers -= value;
        }

        /// <summary>The listener object an event's handlers share: the one set when it is of the type, else a new one set
        /// by the setter.</summary>
        private protected static T Implementor<T>(object listener, Action<T> set) where T : new()
        {
            if (listener is T implementor)
                return implementor;
            implementor = new T();
            set(implementor);
            return implementor;
        }

        sealed class ClickImplementor : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handlers;
            public void OnClick(View v) => Handlers?.Invoke(v, EventArgs.Empty);
        }

        sealed class TouchImplementor : Java.Lang.Object, IOnTouchListener
        {
            public EventHandler<TouchEventArgs> Handlers;
            public bool OnTouch(View v, MotionEvent e)
            {
                if (Handlers == null)
                    return false;
                var args = new TouchEventArgs(true, e);
                Handlers(v, args);
                return args.Handled;
            }
        }

        public partial interface IOnClickListener
        {
            void OnClick(View v);
        }

        public partial interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        #endregion

        #region What the device does to a view

        /// <summary>Calls the click listener, as Android does; true when there was one.</summary>
        public virtual bool PerformClick()
        {
            var listener = onClickListener;
            if (listener == null)
                return false;
            listener.OnClick(this);
            return true;
        }

        /// <summary>
        /// A finger's tap: the touch down and up go to the view (its touch listener first, then OnTouchEvent, which
        /// clicks on the lift). x is where across the view the finger lands (0 left edge, 1 right edge).
        /// Returns false when the view is not shown.
        /// </summary>
        public bool Tap(float x = 0.5f, float y = 0.5f)
        {
            if (!IsShown)
                return false;
            int[] location = new int[2];
            GetLocationOnScreen(location);
            float localX = Width * x, localY = Height * y;
            long time = Device.ElapsedRealtime;
            DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, localX, localY, location[0] + localX, location[1] + localY));
            DispatchTouchEvent(MotionEvent.Obtain(time, time + 60, MotionEventActions.Up, localX, localY, location[0] + localX, location[1] + localY));
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var listener = onTouchListener;
            if (listener != null && Enabled && listener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view takes the focus it can on the press and clicks when the finger lifts.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable;
            if (!Enabled)
                return clickable;
            if (!clickable)
                return false;
            // Android also handles long presses and drops the press when the finger leaves the
            // view before lifting. Here, any Up that follows a Down clicks.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    Pressed = true;
                    break;
                case MotionEventActions.Up:
                    bool wasPressed = Pressed;
                    Pressed = false;
                    if (wasPressed)
                    {
                        bool focusTaken = false;
                        if (Focusable && FocusableInTouchMode && !IsFocused)
                            focusTaken = RequestFocus();
                        // The click runs at once, inside the Up event. Android normally posts
                        // PerformClick to run after the event has been handled.
                        if (!focusTaken)
                            PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    Pressed = false;
                    break;
            }
            return true;
        }

        #endregion

        #region Focus

        // The focused view of a tree is kept by its topmost view.
        View focusedInTree;

        /// <summary>
        /// Android keeps the focus as a chain of mFocused links down through the parents. This stub
        /// keeps only the single focused view, on the topmost view of the tree.
        /// </summary>
        public bool IsFocused => RootView.focusedInTree == this;

        public virtual bool HasFocus => IsOrHolds(RootView.focusedInTree);

        /// <summary>True when the view is this one or one inside it.</summary>
        bool IsOrHolds(View view)
        {
            for (; view != null; view = view.Parent as View)
                if (view == this)
                    return true;
            return false;
        }

        public View FindFocus() => HasFocus ? RootView.focusedInTree : null;

        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);

        public virtual bool RequestFocus([Android.Runtime.GeneratedEnum] FocusSearchDirection direction)
        {
            // Touch mode is not considered, so FocusableInTouchMode does not gate focus here as it
            // does in Android. A group also takes the focus itself rather than passing it to a
            // child according to descendantFocusability.
            if (!Focusable || !Enabled || !IsShown)
                return false;
            var root = RootView;
            var old = root.focusedInTree;
            if (old == this)
                return true;
            root.focusedInTree = this;
            old?.OnFocusChanged(false, direction);
            OnFocusChanged(true, direction);
            return true;
        }

        public virtual void ClearFocus()
        {
            var root = RootView;
            if (root.focusedInTree != this)
                return;
            // The focus is simply dropped. Android's clearFocus then asks the root for focus,
            // which can move it to the first focusable view.
            root.focusedInTree = null;
            OnFocusChanged(false, FocusSearchDirection.Down);
        }

        protected virtual void OnFocusChanged(bool gainFocus, [Android.Runtime.GeneratedEnum] FocusSearchDirection direction) { }

        /// <summary>Called when the view leaves a tree: the focus it held there goes.</summary>
        internal void ForgetFocusIn(View oldRoot)
        {
            var lost = oldRoot.focusedInTree;
            if (!IsOrHolds(lost))
                return;
            oldRoot.focusedInTree = null;
            lost.OnFocusChanged(false, FocusSearchDirection.Down);
        }

        #endregion

        #region Work on the main thread

        public bool Post(Action action)
        {
            // The action is queued whether or not the view is attached, and true is always
            // returned. Android holds actions posted to a detached view until it is attached.
            Device.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Device.PostDelayed(action, TimeSpan.FromMilliseconds(delayMillis));
            return true;
        }

        #endregion

        #region Animation

        ViewPropertyAnimator animator;

        /// <summary>The property animator of this view: what it is told to reach, the view reaches (nothing is drawn between).</summary>
        public ViewPropertyAnimator Animate() => animator ?? (animator = new ViewPropertyAnimator(this));

        public Android.Views.Animations.Animation Animation { get; private set; }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation.StartOn(this);
        }

        public void ClearAnimation()
        {
            var animation = Animation;
            Animation = null;
            animation?.Cancel();
        }

        public void SetAnimation(Android.Views.Animations.Animation animation) => Animation = animation;

        #endregion

        public override string ToString()
        {
            // Android's ToString also includes the hash code, the state flags and the frame. This
            // stub gives only the class name and the id's name.
            string name = GetType().Name;
            string idName = LayoutInflater.NameOfId(Id);
            return idName == null ? name : name + " " + idName;
        }
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }
}
