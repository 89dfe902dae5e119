// Stand-in for Mono.Android's Android.Content.PM.PackageManager: the packages installed on the device (the app itself
// and those the device lists).
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        Signatures = 64,
        MatchDefaultOnly = 65536,
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public abstract partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new DevicePackageManager();

        sealed class DevicePackageManager : PackageManager { }

        /// <summary>The app's own version (the manifest's versionName and versionCode).</summary>
        public static string AppVersionName = "1.0";
        public static int AppVersionCode = 1;

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Device.PackageName)
                return new PackageInfo { PackageName = packageName, VersionName = AppVersionName, VersionCode = AppVersionCode };
            lock (Device.InstalledPackages)
            {
                Device.PackageEntry entry;
                if (packageName != null && Device.InstalledPackages.TryGetValue(packageName, out entry))
                    return new PackageInfo { PackageName = entry.PackageName, VersionName = entry.VersionName, VersionCode = entry.VersionCode };
            }
            throw new NameNotFoundException(packageName);
        }

        public partial class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
