// Stand-in for Mono.Android's Android.Content.IDialogInterface and its listeners (DialogInterface.OnClickListener,
// OnCancelListener and OnDismissListener), DialogButtonType and DialogClickEventArgs.
using System;

namespace Android.Content
{
    /// <summary>The button of a dialog a click came from (the `which` of OnClick).</summary>
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public partial interface IDialogInterface
    {
        void Cancel();

        void Dismiss();
    }

    public partial interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public partial interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }

    public partial interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    /// <summary>What a dialog button's click handler gets: the button (DialogButtonType) or the list item's position.</summary>
    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}
