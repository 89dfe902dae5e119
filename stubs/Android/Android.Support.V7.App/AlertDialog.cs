// Stand-in for the support library's Android.Support.V7.App.AlertDialog and its Builder: a dialog with a title, a
// message, the app's view and buttons, laid out and pressed as Android's alert (see Android.App.AlertController).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V7.App
{
    public partial class AlertDialog : AppCompatDialog
    {
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
            Alert = new AlertController(this);
        }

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

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertParams p;

            public Builder(Context context)
            {
                p = new AlertParams(context);
            }

            public Builder SetTitle(string title) { p.Title = title; return this; }

            public Builder SetMessage(string message) { p.Message = message; return this; }

            public Builder SetView(View view) { p.View = view; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { p.SetButton((int)DialogButtonType.Positive, text, handler); return this; }

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { p.SetButton((int)DialogButtonType.Positive, text, listener); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(p.Context, 0);
                p.Apply(dialog, dialog.Alert);
                return dialog;
            }
        }
    }
}
