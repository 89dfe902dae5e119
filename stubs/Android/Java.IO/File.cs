// Stand-in for Mono.Android's Java.IO.File: a path on the device's storage (the stand-in's data folder).
using System.IO;

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname ?? "";
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(string.IsNullOrEmpty(Path) ? "." : Path);

        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));

        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);

        public bool IsDirectory => Directory.Exists(AbsolutePath);

        public bool IsFile => System.IO.File.Exists(AbsolutePath);

        public bool Exists() => IsFile || IsDirectory;

        public long Length() => IsFile ? new FileInfo(AbsolutePath).Length : 0;

        public bool Delete()
        {
            if (IsFile)
            {
                System.IO.File.Delete(AbsolutePath);
                return true;
            }
            if (IsDirectory && Directory.GetFileSystemEntries(AbsolutePath).Length == 0)
            {
                Directory.Delete(AbsolutePath);
                return true;
            }
            return false;
        }

        public override string ToString() => Path;

        /// <summary>
        /// Java's File compares pathnames as given, but equality and the hash here use the resolved
        /// absolute path, so "a" and "./a" are equal.
        /// </summary>
        public override bool Equals(object obj) => obj is File f && f.AbsolutePath == AbsolutePath;

        public override int GetHashCode() => AbsolutePath.GetHashCode();
    }
}
