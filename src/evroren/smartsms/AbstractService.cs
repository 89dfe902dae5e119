using Android.Content;
using Java.Lang;
using Smart_SMS.Database;

namespace evroren.smartsms
{
    /// <summary>
    /// A work queue that restarts the persistent service once the device has booted.
    /// </summary>
    public class AbstractService : Android.Support.V4.App.JobIntentService
    {
        /// <summary>
        /// Every EnqueueWork call for this service has to pass the same job id.
        /// </summary>
        const int JobId = 1000;
        static Android.Content.Context Con;
                
        public static void EnqueueWork(Context context, Intent work)
        {
            try
            {
                // The caller's context is kept in a static, which stays null until EnqueueWork has
                // run in this process; OnHandleWork uses the service itself.
                Con = context;
                ComponentName componentName = new ComponentName(context, Class.FromType(typeof(AbstractService)));
                EnqueueWork(context, componentName, JobId, work);
                Smart_SMS.App.ProcessLog("EnqueueWork Completed Without Error. JobId : " + JobId);
            }
            catch (System.Exception Ex)
            {                
                string ErrorMessage = "EnqueueWork : " + Ex.Message;
                Smart_SMS.App.ProcessLog(ErrorMessage);
            }
        }

        protected override void OnHandleWork(Intent intent)
        {
            try
            {
                // The database is opened lazily, since this job can run in a fresh process where
                // no database has been opened yet.
                if (Smart_SMS.App.SmartDatabse == null)
                    Smart_SMS.App.SmartDatabse = new SmartDatabase(this);

                if (Smart_SMS.App.SmartDatabse.IsSmartServiceRunning)
                {
                    Intent intentNew = new Intent(this, typeof(PersistService));
                    intentNew.AddFlags(ActivityFlags.NewTask);
                    // PersistService is a service; from API 26 a start from the background goes
                    // through StartForegroundService.
                    if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                        StartForegroundService(intentNew);
                    else
                        StartService(intentNew);
                    Smart_SMS.App.ProcessLog("Service Has Been Started On Restart Of Device.");
                }
                else
                    Smart_SMS.App.ProcessLog("Smart Service Has Been Off By User. So It Will Not Start.");
            }
            catch (System.Exception Ex)
            {                
                string ErrorMessage = "OnHandleWork : " + Ex.Message;
                Smart_SMS.App.ProcessLog(ErrorMessage);
            }
        }
    }
}
