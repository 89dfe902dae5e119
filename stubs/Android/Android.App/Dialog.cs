// Stand-in for Mono.Android's Android.App.Dialog: a window of its own over its activity. Show puts it on the screen
// (OnCreate the first time, then OnStart), Dismiss takes it off (OnStop, then the dismiss listener), Cancel tells the
// cancel listener first. Listeners run on the main thread's next turn, as Android sends them as messages. The device
// keeps the open dialogs (Device.Dialogs) and gives them Back.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        bool created;
        bool showing;
        bool canceled;
        IDialogInterfaceOnCancelListener onCancelListener;
        IDialogInterfaceOnDismissListener onDismissListener;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            Context = context ?? throw new Java.Lang.NullPointerException("context");
            ThemeResId = themeResId;
            Window = new Window(context);
            OwnerActivity = Device.ActivityOf(context);
        }

        public Context Context { get; }

        public int ThemeResId { get; }

        /// <summary>The dialog's window, holding its content view.</summary>
        public Window Window { get; }

        /// <summary>The activity the dialog shows over (the one it was made with).</summary>
        public Activity OwnerActivity { get; }

        /// <summary>Whether Back cancels it.</summary>
        public bool Cancelable { get; private set; } = true;

        public virtual void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>On the screen.</summary>
        public virtual bool IsShowing => showing;

        #region Content

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        #endregion

        #region Lifecycle

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnStop() { }

        /// <summary>Puts the dialog on the screen. Throws as Android does when its activity is gone or its context is no
        /// activity.</summary>
        public virtual void Show()
        {
            if (showing)
                return;
            var owner = OwnerActivity;
            if (owner == null)
                throw new WindowManagerBadTokenException("Unable to add window -- token null is not valid; is your activity running?");
            if (owner.State == ActivityState.Destroyed)
                throw new WindowManagerBadTokenException("Unable to add window -- token " + owner.Window.Token + " is not valid; is your activity running?");
            canceled = false;
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            OnStart();
            Window.Show();
            showing = true;
            Device.DialogShown(this);
        }

        /// <summary>Takes the dialog off the screen (on the main thread; from another thread it is posted there).</summary>
        public virtual void Dismiss()
        {
            if (Device.IsMainThread)
                DismissDialog();
            else
                Device.Post(DismissDialog);
        }

        void DismissDialog()
        {
            if (!showing)
                return;
            Window.Hide();
            Device.DialogGone(this);
            OnStop();
            showing = false;
            var listener = onDismissListener;
            if (listener != null)
                Device.Post(() => listener.OnDismiss(this));
        }

        /// <summary>The user backs out: the cancel listener hears it (once), then the dialog is dismissed.</summary>
        public virtual void Cancel()
        {
            var listener = onCancelListener;
            if (!canceled && listener != null)
            {
                canceled = true;
                Device.Post(() => listener.OnCancel(this));
            }
            Dismiss();
        }

        /// <summary>Back pressed while the dialog is on top: cancels it when it is cancelable.</summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }

        /// <summary>The window goes with its destroyed activity (Android logs the leak); no listener hears it.</summary>
        internal void Leak()
        {
            if (!showing)
                return;
            Window.Hide();
            showing = false;
        }

        #endregion

        #region Listeners

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => onCancelListener = listener;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => onDismissListener = listener;

        #endregion

        string title;

        /// <summary>The title the dialog shows; null when it has none.</summary>
        public string Title => title;

        public virtual void SetTitle(string title) => this.title = title;

        /// <summary>The dialog's kind and title, as the screen lists it.</summary>
        public override string ToString()
        {
            return GetType().Name + (string.IsNullOrEmpty(title) ? "" : " \"" + title + "\"") + (showing ? "" : " (closed)");
        }
    }
}
