// Stand-in for Glide's Com.Bumptech.Glide.Request.BaseRequestOptions and RequestOptions: how a load is shaped
// (transformation, placeholder, caching, signature). Setting an option changes the options it is called on.
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Load.Resource.Bitmap;

namespace Com.Bumptech.Glide.Request
{
    public abstract partial class BaseRequestOptions : Java.Lang.Object
    {
        /// <summary>The last transformation asked for (null: as the ImageView's scale type wants).</summary>
        public BitmapTransformation Transformation { get; private set; }

        /// <summary>The drawable resource shown while loading (0 when none).</summary>
        public int PlaceholderId { get; private set; }

        public bool IsSkipMemoryCache { get; private set; }

        public DiskCacheStrategy DiskCacheStrategy { get; private set; } = DiskCacheStrategy.Automatic;

        public IKey Signature { get; private set; }

        BaseRequestOptions Set(System.Action change)
        {
            change();
            return this;
        }

        public BaseRequestOptions CircleCrop() => Set(() => Transformation = new CircleCrop());

        public BaseRequestOptions FitCenter() => Set(() => Transformation = new FitCenter());

        public BaseRequestOptions CenterInside() => Set(() => Transformation = new CenterInside());

        public BaseRequestOptions Placeholder(int resourceId) => Set(() => PlaceholderId = resourceId);

        public BaseRequestOptions SkipMemoryCache(bool skip) => Set(() => IsSkipMemoryCache = skip);

        internal BaseRequestOptions WithDiskCacheStrategy(DiskCacheStrategy strategy) => Set(() => DiskCacheStrategy = strategy ?? throw new Java.Lang.NullPointerException("Argument must not be null"));

        internal BaseRequestOptions WithSignature(IKey signature) => Set(() => Signature = signature ?? throw new Java.Lang.NullPointerException("Argument must not be null"));

        /// <summary>Takes over every option the other options set.</summary>
        public BaseRequestOptions Apply(BaseRequestOptions o)
        {
            // Here an option left at its default (no transformation, placeholder 0, memory cache
            // not skipped, Automatic disk strategy, no signature) is not taken over. Glide's apply
            // copies every option the other options set, even one set back to its default value.
            if (o == null)
                return this;
            if (o.Transformation != null)
                Transformation = o.Transformation;
            if (o.PlaceholderId != 0)
                PlaceholderId = o.PlaceholderId;
            if (o.IsSkipMemoryCache)
                IsSkipMemoryCache = true;
            if (o.DiskCacheStrategy != DiskCacheStrategy.Automatic)
                DiskCacheStrategy = o.DiskCacheStrategy;
            if (o.Signature != null)
                Signature = o.Signature;
            return this;
        }

        internal RequestOptions Copy() => (RequestOptions)new RequestOptions().Apply(this);
    }

    public partial class RequestOptions : BaseRequestOptions
    {
        public RequestOptions() { }

        public static RequestOptions SkipMemoryCacheOf(bool skipMemoryCache) => (RequestOptions)new RequestOptions().SkipMemoryCache(skipMemoryCache);

        public static RequestOptions DiskCacheStrategyOf(DiskCacheStrategy diskCacheStrategy) => (RequestOptions)new RequestOptions().WithDiskCacheStrategy(diskCacheStrategy);

        public static RequestOptions SignatureOf(IKey signature) => (RequestOptions)new RequestOptions().WithSignature(signature);
    }
}
