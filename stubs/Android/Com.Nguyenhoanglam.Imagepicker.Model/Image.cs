// Stand-in for the image picker's Com.Nguyenhoanglam.Imagepicker.Model.Image: a picked picture (media id, name, path).
using Android.OS;

namespace Com.Nguyenhoanglam.Imagepicker.Model
{
    public partial class Image : Java.Lang.Object, IParcelable
    {
        public Image(long id, string name, string path)
        {
            Id = id;
            Name = name;
            Path = path;
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public override bool Equals(object obj) => obj is Image other && string.Equals(other.Path, Path, System.StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => Path?.ToLowerInvariant().GetHashCode() ?? 0;

        public override string ToString() => Id + " " + Path;
    }
}
