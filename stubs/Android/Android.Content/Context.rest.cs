// Stand-in for Mono.Android's Android.Content.Context: the app's private files (OpenFileInput), its assets, and the
// download and power services.
using System.IO;

namespace Android.Content
{
    public abstract partial class Context
    {
        static readonly bool downloadServiceRegistered = RegisterSystemService(DownloadService, c => Android.App.DownloadManager.Instance);
        static readonly bool powerServiceRegistered = RegisterSystemService(PowerService, c => new Android.OS.PowerManager());
        static readonly bool batteryDialogInstalled = Device.InstallBatteryDialog();
        static readonly bool contactsEditorInstalled = Device.InstallContactsEditor();

        /// <summary>Opens a file of the app's private files folder (FilesDir) for reading; a name with a path separator is
        /// refused, a missing file is a FileNotFoundException.</summary>
        public virtual Stream OpenFileInput(string name)
        {
            if (name == null)
                throw new Java.Lang.NullPointerException("name");
            if (name.IndexOf('/') >= 0)
                throw new Java.Lang.IllegalArgumentException("File " + name + " contains a path separator");
            return Java.IO.FileInputStream.OpenFile(Path.Combine(FilesDir.AbsolutePath, name), FileMode.Open, FileAccess.Read);
        }

        /// <summary>The app's assets: the Assets/ folder of the app's output.</summary>
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;
    }
}
