// Stand-in for Glide's Com.Bumptech.Glide.Request.IFutureTarget: a load whose result a background thread waits for.
namespace Com.Bumptech.Glide.Request
{
    public partial interface IFutureTarget : Java.Util.Concurrent.IFuture, Com.Bumptech.Glide.Request.Target.ITarget
    {
    }
}
