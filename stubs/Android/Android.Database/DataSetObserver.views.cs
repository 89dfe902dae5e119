// Stand-in for Mono.Android's Android.Database.DataSetObserver: what an adapter tells when its data change.
namespace Android.Database
{
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }

        public virtual void OnInvalidated() { }
    }
}
