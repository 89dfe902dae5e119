// Stand-in for Android's alert layout (com.android.internal.app.AlertController and its AlertParams), shared by
// Android.App.AlertDialog and the support library's AlertDialog: the title, message, custom view and up to three buttons
// an alert shows, made as views in the dialog's window when it is first shown. A button's click sends its handler,
// then dismisses the dialog, each on the main thread's next turn, as Android does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public partial class AlertController
    {
        readonly Dialog dialog;
        readonly Dictionary<int, (string text, Action<IDialogInterface, int> handler)> buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();
        string title, message;
        View view;
        TextView titleView, messageView;
        FrameLayout customPanel;
        readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();

        public AlertController(Dialog dialog) { this.dialog = dialog; }

        public string Title
        {
            get => title;
            set => ShowText(titleView, title = value);
        }

        public string Message
        {
            get => message;
            set => ShowText(messageView, message = value);
        }

        /// <summary>The app's own view, shown below the message.</summary>
        public View View
        {
            get => view;
            set
            {
                view = value;
                if (customPanel != null)
                    PutView();
            }
        }

        /// <summary>Sets a button (DialogButtonType value) by its text; the handler may be null (the button then only
        /// dismisses).</summary>
        public void SetButton(int whichButton, string text, Action<IDialogInterface, int> handler)
        {
            if (whichButton != (int)DialogButtonType.Positive && whichButton != (int)DialogButtonType.Negative && whichButton != (int)DialogButtonType.Neutral)
                throw new Java.Lang.IllegalArgumentException("Button does not exist");
            buttons[whichButton] = (text, handler);
            if (buttonViews.TryGetValue(whichButton, out var button))
                ShowButton(button, whichButton);
        }

        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => SetButton(whichButton, text, Handler(listener));

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButton(whichButton, text, Handler(handler));

        /// <summary>A button's click listener or event handler as the handler a button keeps (null for none).</summary>
        internal static Action<IDialogInterface, int> Handler(IDialogInterfaceOnClickListener listener) =>
            listener == null ? null : listener.OnClick;

        internal static Action<IDialogInterface, int> Handler(EventHandler<DialogClickEventArgs> handler) =>
            handler == null ? null : (d, which) => handler(d, new DialogClickEventArgs(which));

        /// <summary>The button's view, null before the dialog is shown or when it has no such button.</summary>
        public Button GetButton(int whichButton) =>
            buttonViews.TryGetValue(whichButton, out var button) && button.Visibility == ViewStates.Visible ? button : null;

        /// <summary>Makes the alert's views and puts them in the dialog's window.</summary>
        public void Install()
        {
            var context = dialog.Context;
            var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
            titleView = new TextView(context) { Id = Android.Resource.Id.Title };
            messageView = new TextView(context) { Id = Android.Resource.Id.Message };
            customPanel = new FrameLayout(context) { Id = Android.Resource.Id.Custom };
            var bar = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            foreach (var part in new View[] { titleView, messageView, customPanel, bar })
                root.AddView(part, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            // Neutral on the left, then negative, then positive, as Android lays them out.
            foreach (var (which, id) in new[] { ((int)DialogButtonType.Neutral, Android.Resource.Id.Button3), ((int)DialogButtonType.Negative, Android.Resource.Id.Button2), ((int)DialogButtonType.Positive, Android.Resource.Id.Button1) })
            {
                var button = new Button(context) { Id = id };
                int pressed = which;
                button.Click += (s, e) => ButtonClicked(pressed);
                bar.AddView(button, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
                buttonViews[which] = button;
                ShowButton(button, which);
            }
            Title = title;
            Message = message;
            PutView();
            dialog.Window.SetContentView(root);
        }

        static void ShowText(TextView textView, string text)
        {
            if (textView == null)
                return;
            textView.Text = text ?? "";
            textView.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
        }

        void PutView()
        {
            customPanel.RemoveAllViews();
            if (view != null)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                customPanel.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
            customPanel.Visibility = view == null ? ViewStates.Gone : ViewStates.Visible;
        }

        void ShowButton(Button button, int which)
        {
            bool has = buttons.TryGetValue(which, out var entry) && !string.IsNullOrEmpty(entry.text);
            button.Text = has ? entry.text : "";
            button.Visibility = has ? ViewStates.Visible : ViewStates.Gone;
        }

        void ButtonClicked(int which)
        {
            buttons.TryGetValue(which, out var entry);
            var handler = entry.handler;
            if (handler != null)
                Device.Post(() => handler(dialog, which));
            Device.Post(dialog.Dismiss);
        }
    }

    /// <summary>What an alert builder gathers before Create (Android's AlertController.AlertParams).</summary>
    public partial class AlertParams
    {
        public AlertParams(Context context) { Context = context; }

        public Context Context { get; }

        public string Title;
        public string Message;
        public View View;
        public bool Cancelable = true;
        public readonly Dictionary<int, (string text, Action<IDialogInterface, int> handler)> Buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();

        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => Buttons[whichButton] = (text, AlertController.Handler(listener));

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Buttons[whichButton] = (text, AlertController.Handler(handler));

        /// <summary>Gives the dialog what was gathered (as the builder's Create does).</summary>
        public void Apply(Dialog dialog, AlertController alert)
        {
            if (Title != null)
                dialog.SetTitle(Title);
            alert.Title = Title;
            alert.Message = Message;
            alert.View = View;
            foreach (var pair in Buttons)
                alert.SetButton(pair.Key, pair.Value.text, pair.Value.handler);
            dialog.SetCancelable(Cancelable);
        }
    }
}
