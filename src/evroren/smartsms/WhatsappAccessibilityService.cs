using Android.AccessibilityServices;
using Android.Views.Accessibility;
using System.Collections.Generic;

namespace evroren.smartsms
{
    /// <summary>
    /// Presses WhatsApp's send button when a chat the app opened shows its message. The app's texts end with the
    /// AppendText string, and its pictures carry App.SelectedImageCaption; that is how they are told from the
    /// user's own chats.
    /// </summary>
    public class WhatsappAccessibilityService : AccessibilityService
    {
        public override void OnAccessibilityEvent(AccessibilityEvent e)
        {
            AccessibilityNodeInfo Root = RootInActiveWindow;
            if (Root == null)
                return;

            // WhatsApp and WhatsApp Business name their views under their own package.
            string Package = Root.PackageName;
            if (Package != Smart_SMS.App.WhatsappPackage && Package != "com.whatsapp.w4b")
                return;

            if (!IsAppMessage(Root, Package))
                return;

            IList<AccessibilityNodeInfo> SendButtons = Root.FindAccessibilityNodeInfosByViewId(Package + ":id/send");
            if (SendButtons == null || SendButtons.Count == 0 || !SendButtons[0].VisibleToUser)
                return;

            if (SendButtons[0].PerformAction(Action.Click))
            {
                Smart_SMS.App.ProcessLog("WhatsApp Message Sent By Accessibility Service : " + System.DateTime.Now);
                // Back leaves WhatsApp, so the phone returns to where it was.
                PerformGlobalAction(GlobalAction.Back);
            }
        }

        bool IsAppMessage(AccessibilityNodeInfo Root, string Package)
        {
            IList<AccessibilityNodeInfo> Entries = Root.FindAccessibilityNodeInfosByViewId(Package + ":id/entry");
            if (Entries != null && Entries.Count > 0)
            {
                string Message = Entries[0].Text;
                if (string.IsNullOrEmpty(Message))
                    return false;
                return Message.EndsWith(Resources.GetString(Smart_SMS.Resource.String.AppendText))
                    || Message.EndsWith(Resources.GetString(Smart_SMS.Resource.String.whatsapp_forward_message_sender));
            }

            // A picture opens on the caption screen with the caption the app gave it.
            IList<AccessibilityNodeInfo> Captions = Root.FindAccessibilityNodeInfosByViewId(Package + ":id/caption");
            if (Captions != null && Captions.Count > 0 && Smart_SMS.App.IsImageTypeSelected)
                return (Captions[0].Text ?? "") == (Smart_SMS.App.SelectedImageCaption ?? "");

            return false;
        }

        public override void OnInterrupt()
        {
        }
    }
}
