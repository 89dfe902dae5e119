// Stand-in for Mono.Android's Android.OS.AsyncTask: OnPreExecute on the caller's thread, DoInBackground on a worker
// (one at a time by Execute, in parallel on ThreadPoolExecutor), OnPostExecute on the device's main thread.
using System;
using System.Collections.Generic;
using Java.Lang;
using Java.Util.Concurrent;

namespace Android.OS
{
    public enum AsyncTaskStatus
    {
        Pending = 0,
        Running = 1,
        Finished = 2,
    }

    public abstract partial class AsyncTask : Java.Lang.Object
    {
        sealed class PoolExecutor : Java.Lang.Object, IExecutor
        {
            /// <summary>
            /// Each command gets its own Task.Run with no limit on how many run at once, but
            /// Android's THREAD_POOL_EXECUTOR caps its number of threads.
            /// </summary>
            public void Execute(IRunnable command) => System.Threading.Tasks.Task.Run(() => command.Run());
        }

        sealed class OneAtATimeExecutor : Java.Lang.Object, IExecutor
        {
            readonly Queue<IRunnable> queue = new Queue<IRunnable>();
            bool active;

            public void Execute(IRunnable command)
            {
                lock (queue)
                {
                    queue.Enqueue(command);
                    if (active)
                        return;
                    active = true;
                }
                System.Threading.Tasks.Task.Run(() =>
                {
                    while (true)
                    {
                        IRunnable next;
                        lock (queue)
                        {
                            if (queue.Count == 0)
                            {
                                active = false;
                                return;
                            }
                            next = queue.Dequeue();
                        }
                        next.Run();
                    }
                });
            }
        }

        public static readonly IExecutor ThreadPoolExecutor = new PoolExecutor();
        public static readonly IExecutor SerialExecutor = new OneAtATimeExecutor();

        volatile AsyncTaskStatus status = AsyncTaskStatus.Pending;

        protected virtual void OnPreExecute() { }

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);

        protected virtual void OnPostExecute(Java.Lang.Object result) { }

        public AsyncTask Execute(params Java.Lang.Object[] @params) => ExecuteOnExecutor(SerialExecutor, @params);

        public AsyncTask ExecuteOnExecutor(IExecutor exec, params Java.Lang.Object[] @params)
        {
            if (status == AsyncTaskStatus.Running)
                throw new IllegalStateException("Cannot execute task: the task is already running.");
            if (status == AsyncTaskStatus.Finished)
                throw new IllegalStateException("Cannot execute task: the task has already been executed (a task can be executed only once)");
            status = AsyncTaskStatus.Running;
            OnPreExecute();
            Device.BeginWork();
            exec.Execute(new Runnable(() =>
            {
                Java.Lang.Object result = null;
                try
                {
                    result = DoInBackground(@params);
                }
                catch (System.Exception e)
                {
                    // An exception in DoInBackground kills the app, as on Android.
                    Device.EndWork();
                    Device.ReportUncaught(new RuntimeException("An error occurred while executing doInBackground()", e));
                    return;
                }
                Device.Post(() =>
                {
                    try
                    {
                        OnPostExecute(result);
                        status = AsyncTaskStatus.Finished;
                    }
                    finally
                    {
                        Device.EndWork();
                    }
                });
            }));
            return this;
        }
    }
}
