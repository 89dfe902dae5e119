// Stand-in for Mono.Android's Java.Util.Concurrent.IFuture and ExecutionException: a result computed elsewhere.
namespace Java.Util.Concurrent
{
    public partial interface IFuture
    {
        bool IsDone { get; }

        bool IsCancelled { get; }

        bool Cancel(bool mayInterruptIfRunning);

        /// <summary>Waits for the result; a failure is thrown as ExecutionException.</summary>
        Java.Lang.Object Get();
    }

    public partial class ExecutionException : Java.Lang.Exception
    {
        public ExecutionException(System.Exception cause) : base(cause?.ToString(), cause) { }
    }

    public partial class CancellationException : Java.Lang.IllegalStateException
    {
        public CancellationException() { }
    }
}
