// Stand-in for Mono.Android's Android.OS.Environment: shared storage, a folder under the device's data folder.
using System.IO;

namespace Android.OS
{
    public partial class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                string path = Path.Combine(Device.DataFolder, "storage", "emulated", "0");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }
    }
}
