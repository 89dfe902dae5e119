// Stand-in for the support library's Android.Support.V4.App.DialogFragment: a fragment that shows a dialog. Show adds it
// to the activity; it makes its dialog (OnCreateDialog) and shows it when it starts; cancelling the dialog reaches
// OnCancel, and the dialog's going removes the fragment.
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Support.V4.App
{
    public partial class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public DialogFragment() { }

        /// <summary>The dialog the fragment shows, once made.</summary>
        public Dialog Dialog { get; private set; }

        public void Show(FragmentManager manager, string tag) => manager.Add(this, null, tag);

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, 0);

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            Manager?.Remove(this);
        }

        public void Dismiss()
        {
            if (Dialog != null)
                Dialog.Dismiss();
            else
                Manager?.Remove(this);
        }

        internal override void PerformViewCreated()
        {
            Dialog = OnCreateDialog(null);
            if (View != null)
                Dialog.SetContentView(View);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }
    }
}
