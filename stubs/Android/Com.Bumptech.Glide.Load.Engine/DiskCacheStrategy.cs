// Stand-in for Glide's Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy: which loaded data Glide may keep on disk (the
// stand-in keeps none: every load fetches afresh).
namespace Com.Bumptech.Glide.Load.Engine
{
    public abstract partial class DiskCacheStrategy : Java.Lang.Object
    {
        protected DiskCacheStrategy(string name) { Name = name; }

        public string Name { get; }

        public static DiskCacheStrategy All { get; } = new Named("ALL");
        public static DiskCacheStrategy None { get; } = new Named("NONE");
        public static DiskCacheStrategy Data { get; } = new Named("DATA");
        public static DiskCacheStrategy Resource { get; } = new Named("RESOURCE");
        public static DiskCacheStrategy Automatic { get; } = new Named("AUTOMATIC");

        public override string ToString() => Name;

        sealed class Named : DiskCacheStrategy
        {
            public Named(string name) : base(name) { }
        }
    }
}
