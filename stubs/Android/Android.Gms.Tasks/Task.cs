// Stand-in for Google Play services' Android.Gms.Tasks.Task and its listeners: the outcome of a Play services call,
// told to the listeners on the main thread once it is known.
using System.Collections.Generic;

namespace Android.Gms.Tasks
{
    public partial interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public partial interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public partial class Task : Java.Lang.Object
    {
        readonly object gate = new object();
        readonly List<IOnSuccessListener> successListeners = new List<IOnSuccessListener>();
        readonly List<IOnFailureListener> failureListeners = new List<IOnFailureListener>();
        Java.Lang.Object result;
        bool IsComplete;

        internal Task() { }

        public Java.Lang.Exception Exception { get; private set; }

        public Task AddOnSuccessListener(IOnSuccessListener listener) => AddListener(successListeners, listener, true, l => l.OnSuccess(result));

        public Task AddOnFailureListener(IOnFailureListener listener) => AddListener(failureListeners, listener, false, l => l.OnFailure(Exception));

        /// <summary>Keeps the listener until the task completes; once complete, tells it at once when the outcome is its
        /// own (success or failure).</summary>
        Task AddListener<T>(List<T> waiting, T listener, bool forSuccess, System.Action<T> tell)
        {
            lock (gate)
            {
                if (!IsComplete)
                {
                    waiting.Add(listener);
                    return this;
                }
            }
            if ((Exception == null) == forSuccess)
                Device.Post(() => tell(listener));
            return this;
        }

        internal static Task FromResult(Java.Lang.Object value)
        {
            var task = new Task();
            task.Complete(value, null);
            return task;
        }

        internal static Task FromException(Java.Lang.Exception error)
        {
            var task = new Task();
            task.Complete(null, error);
            return task;
        }

        internal void Complete(Java.Lang.Object value, Java.Lang.Exception error)
        {
            List<IOnSuccessListener> successes;
            List<IOnFailureListener> failures;
            lock (gate)
            {
                if (IsComplete)
                    throw new Java.Lang.IllegalStateException("Task is already complete");
                result = value;
                Exception = error;
                IsComplete = true;
                successes = new List<IOnSuccessListener>(successListeners);
                failures = new List<IOnFailureListener>(failureListeners);
                successListeners.Clear();
                failureListeners.Clear();
            }
            if (error == null)
                foreach (var listener in successes)
                    Device.Post(() => listener.OnSuccess(value));
            else
                foreach (var listener in failures)
                    Device.Post(() => listener.OnFailure(error));
        }
    }
}
