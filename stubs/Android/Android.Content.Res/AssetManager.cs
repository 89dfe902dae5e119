// Stand-in for Mono.Android's Android.Content.Res.AssetManager: the files the app ships under Assets/ (read from the
// app's output folder).
using System.IO;

namespace Android.Content.Res
{
    public sealed partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        AssetManager() { }

        /// <summary>Opens an asset by its path under Assets/ for reading; a missing one is a FileNotFoundException.</summary>
        public Stream Open(string fileName)
        {
            if (fileName == null)
                throw new Java.Lang.NullPointerException("fileName");
            string path = Path.Combine(Device.AppFolder, "Assets", fileName.TrimStart('/'));
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
