// Stand-in for Glide's Com.Bumptech.Glide.Load.DataSource: where a loaded picture came from.
namespace Com.Bumptech.Glide.Load
{
    public sealed partial class DataSource : Java.Lang.Object
    {
        DataSource(string name) { this.name = name; }

        readonly string name;

        public static DataSource Local { get; } = new DataSource("LOCAL");
        public static DataSource Remote { get; } = new DataSource("REMOTE");
        public static DataSource DataDiskCache { get; } = new DataSource("DATA_DISK_CACHE");
        public static DataSource ResourceDiskCache { get; } = new DataSource("RESOURCE_DISK_CACHE");
        public static DataSource MemoryCache { get; } = new DataSource("MEMORY_CACHE");

        public override string ToString() => name;
    }
}
