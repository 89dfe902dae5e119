// Stand-in for Mono.Android's Java.Util.Concurrent.IExecutor: where an AsyncTask runs its background work.
namespace Java.Util.Concurrent
{
    public partial interface IExecutor
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
