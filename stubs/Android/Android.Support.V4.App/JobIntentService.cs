// Stand-in for the support library's Android.Support.V4.App.JobIntentService: work queued for a service of the app,
// handled one item at a time off the main thread (OnHandleWork), the service made for it and destroyed after.
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Support.V4.App
{
    public abstract partial class JobIntentService : Service
    {
        static readonly object Queue = new object();

        protected JobIntentService() { }

        protected abstract void OnHandleWork(Intent intent);

        public override IBinder OnBind(Intent intent) => null;

        /// <summary>Queues the work for the service the component names, which the manifest must declare.</summary>
        public static void EnqueueWork(Context context, ComponentName component, int jobId, Intent work)
        {
            if (work == null)
                throw new Java.Lang.IllegalArgumentException("work must not be null");
            var type = component.ManagedType;
            if (type == null || !typeof(JobIntentService).IsAssignableFrom(type) || !Device.Components.Any(c => c.Kind == "service" && c.Type == type))
                throw new Java.Lang.IllegalArgumentException("No such service " + component);
            Device.BeginWork();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    lock (Queue)
                    {
                        var service = (JobIntentService)Activator.CreateInstance(type, true);
                        Device.Run(service.OnCreate);
                        service.OnHandleWork(work);
                        Device.Run(service.OnDestroy);
                    }
                }
                catch (Exception e)
                {
                    Device.ReportUncaught(e);
                }
                finally
                {
                    Device.EndWork();
                }
            });
        }
    }
}
