// Stand-in for Glide's Com.Bumptech.Glide.Request.IRequestListener: told on the main thread how a load ended; true means
// the listener handled it and the target is left as it is.
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request.Target;

namespace Com.Bumptech.Glide.Request
{
    public partial interface IRequestListener
    {
        bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3);

        bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4);
    }
}
