// Stand-in for Mono.Android's Android.OS.CancellationSignal: lets a caller cancel a content query.
namespace Android.OS
{
    public sealed partial class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public void Cancel() => IsCanceled = true;

        public void ThrowIfCanceled()
        {
            if (IsCanceled)
                throw new OperationCanceledException();
        }
    }

    public partial class OperationCanceledException : Java.Lang.RuntimeException
    {
        public OperationCanceledException() : base("The operation has been canceled.") { }
    }
}
