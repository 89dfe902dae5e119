// Stand-in for Mono.Android's Android.App.AlertDialog and its Builder: a dialog with a title, a message, the app's view
// and up to three buttons (see AlertController), made by the builder.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public partial class AlertDialog : Dialog
    {
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            Alert = new AlertController(this);
        }

        /// <summary>The alert's parts (title, message, view, buttons).</summary>
        internal AlertController Alert { get; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Alert.Install();
        }

        public override void SetTitle(string title)
        {
            base.SetTitle(title);
            Alert.Title = title;
        }

        public void SetMessage(string message) => Alert.Message = message;

        public void SetView(View view) => Alert.View = view;

        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => Alert.SetButton(whichButton, text, listener);

        /// <summary>The button (DialogButtonType value); null before the dialog is shown or when it has none.</summary>
        public Button GetButton(int whichButton) => Alert.GetButton(whichButton);

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertParams p;
            readonly int themeResId;

            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId)
            {
                p = new AlertParams(context);
                this.themeResId = themeResId;
            }

            public Context Context => p.Context;

            public Builder SetTitle(string title) { p.Title = title; return this; }

            public Builder SetMessage(string message) { p.Message = message; return this; }

            public Builder SetView(View view) { p.View = view; return this; }

            public Builder SetCancelable(bool cancelable) { p.Cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { p.SetButton((int)DialogButtonType.Positive, text, handler); return this; }

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { p.SetButton((int)DialogButtonType.Positive, text, listener); return this; }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { p.SetButton((int)DialogButtonType.Negative, text, handler); return this; }

            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { p.SetButton((int)DialogButtonType.Negative, text, listener); return this; }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { p.SetButton((int)DialogButtonType.Neutral, text, handler); return this; }

            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) { p.SetButton((int)DialogButtonType.Neutral, text, listener); return this; }

            public virtual AlertDialog Create()
            {
                var dialog = new AlertDialog(p.Context, themeResId);
                p.Apply(dialog, dialog.Alert);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
