/*
 * Broadcast receiver for the MESSAGE_CONFIRMATION_DELETE action. It marks the CALLLOG row named by
 * the MsgId extra as "Confirmation Denied" and cancels the notification named by the
 * NotificationId extra. Any other action is ignored.
 */
using Android.Content;
using Android.Support.V4.App;

namespace Smart_SMS.CallDetector
{
    public class DeleteMessages : BroadcastReceiver
    {
        Context CurrentContext;
        public override void OnReceive(Context context, Intent intent)
        {
            CurrentContext = context;
            var ResultNotificationManager = context.GetSystemService(Android.Content.Context.NotificationService) as Android.App.NotificationManager;

            if (intent.Action.Equals("MESSAGE_CONFIRMATION_DELETE"))
            {
                int MessageDetailId = intent.GetIntExtra("MsgId", 0);
                int NotificationId = intent.GetIntExtra("NotificationId", 0);

                UpdateDetails(MessageDetailId, "Confirmation Denied");
                ResultNotificationManager.Cancel(NotificationId);
            }
        }

        public void UpdateDetails(int Id, string Status)
        {
            string UpdateTableDetails = "UPDATE CALLLOG SET CallType = ? WHERE ID = ?";
            // Arguments bind positionally, Status first and Id second. A missing MsgId extra
            // defaults to 0.
            App.SmartDatabse.Sqldb.ExecSQL(UpdateTableDetails, new Java.Lang.Object[] { Status, Id });
        }
    }
}
