// Stand-in for Mono.Android's Android.Content.PM.PackageManager: the packages installed on the device (the app itself
// and those the device lists), their versions, launch intents and the app's signature.
using System;
using System.Collections.Generic;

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
        public IList<Signature> Signatures { get; set; }
    }

    public partial class Signature : Java.Lang.Object
    {
        readonly byte[] signature;

        public Signature(byte[] signature) { this.signature = signature; }

        public byte[] ToByteArray() => (byte[])signature.Clone();

        /// <summary>The certificate as lower-case hex characters.</summary>
        public string ToCharsString()
        {
            var builder = new System.Text.StringBuilder();
            foreach (var b in signature)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }

    public partial class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string SourceDir { get; set; }
        public string PublicSourceDir { get; set; }
    }

    public partial class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public abstract partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new DevicePackageManager();

        sealed class DevicePackageManager : PackageManager { }

        /// <summary>The app's own version (the manifest's versionName and versionCode).</summary>
        public static string AppVersionName = "1.0";
        public static int AppVersionCode = 1;

        PackageInfo FindPackage(string packageName)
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

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var info = FindPackage(packageName);
            // Signatures are given only for the app itself; every other package gets null. Android
            // gives the signatures of any installed package when this flag is set.
            if ((flags & PackageInfoFlags.Signatures) != 0 && packageName == Device.PackageName)
                info.Signatures = new List<Signature> { new Signature(AppCertificate) };
            return info;
        }

        /// <summary>The app's signing certificate on this device: made once from the package name (the stand-in is not
        /// signed).</summary>
        static byte[] AppCertificate
        {
            get
            {
                // These 32 bytes are a SHA-256 hash and not a DER-encoded X.509 certificate as
                // Android gives, so they cannot be parsed as a certificate.
                using (var sha = System.Security.Cryptography.SHA256.Create())
                    return sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes("stand-in certificate of " + Device.PackageName));
            }
        }

        /// <summary>The installed package's application; the app's package file is its assembly here.</summary>
        public virtual ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var info = FindPackage(packageName);
            string source = packageName == Device.PackageName ? Device.AppAssembly?.Location : null;
            lock (Device.InstalledPackages)
                if (source == null && Device.InstalledPackages.TryGetValue(packageName, out var entry))
                    source = entry.SourceDir;
            return new ApplicationInfo { PackageName = info.PackageName, SourceDir = source, PublicSourceDir = source };
        }

        /// <summary>The intent that opens an installed package as the launcher would; null when it is not installed.</summary>
        public virtual Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName == Device.PackageName)
            {
                var launcher = Device.LauncherActivity;
                if (launcher == null)
                    return null;
                var own = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetComponent(new ComponentName(Android.App.Application.Context, launcher));
                return own.SetFlags(ActivityFlags.NewTask);
            }
            lock (Device.InstalledPackages)
                if (packageName == null || !Device.InstalledPackages.ContainsKey(packageName))
                    return null;
            // Android's launch intent for another package names its launcher activity as the
            // component. This one names only the package.
            return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName).SetFlags(ActivityFlags.NewTask);
        }

        /// <summary>The activities that can take an intent: the installed package it names, else every installed package.</summary>
        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            // The intent's action, categories and data and the flags are not matched here, while
            // Android lists only activities whose filters take the intent. Each ActivityInfo here
            // has a null Name.
            var list = new List<ResolveInfo>();
            lock (Device.InstalledPackages)
            {
                foreach (var entry in Device.InstalledPackages.Values)
                    if (intent.Package == null || intent.Package == entry.PackageName)
                        list.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = entry.PackageName } });
            }
            return list;
        }

        public partial class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
