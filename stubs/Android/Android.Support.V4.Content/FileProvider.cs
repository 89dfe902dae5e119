// Stand-in for the support library's Android.Support.V4.Content.FileProvider: hands out content:// Uris for files
// under the roots its paths resource (manifest meta-data android.support.FILE_PROVIDER_PATHS) names, and maps them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Support.V4.Content
{
    public partial class FileProvider : ContentProvider
    {
        static readonly XNamespace AndroidNs = Android.Views.LayoutInflater.AndroidNamespace;

        /// <summary>
        /// The content Uri of a file: content://authority/root-name/path-under-root. A file under none of the
        /// provider's roots throws IllegalArgumentException, as on Android.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // The path is made absolute, but symbolic links are not resolved, unlike the support
            // library, which compares the canonical paths of the file and of its roots.
            string path = Path.GetFullPath(file.AbsolutePath);
            string bestName = null, bestRoot = null;
            foreach (var (name, root) in RootsOf(context, authority))
            {
                string prefix = root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if ((path == root || path.StartsWith(prefix, StringComparison.Ordinal)) && (bestRoot == null || root.Length > bestRoot.Length))
                {
                    bestName = name;
                    bestRoot = root;
                }
            }
            if (bestRoot == null)
                throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + path);
            string relative = path.Length > bestRoot.Length ? path.Substring(bestRoot.TrimEnd(Path.DirectorySeparatorChar).Length + 1) : "";
            string encoded = string.Join("/", relative.Split(Path.DirectorySeparatorChar).Select(Android.Net.Uri.Encode));
            return Android.Net.Uri.Parse("content://" + authority + "/" + Android.Net.Uri.Encode(bestName) + "/" + encoded);
        }

        /// <summary>The file a content Uri of a file provider stands for; null when the Uri is not one of them.</summary>
        public static Java.IO.File FileForUri(Context context, Android.Net.Uri uri)
        {
            if (uri == null || uri.Scheme != "content")
                return null;
            var segments = uri.PathSegments;
            if (segments.Count == 0)
                return null;
            foreach (var (name, root) in RootsOf(context, uri.Authority))
                if (name == segments[0])
                    return new Java.IO.File(Path.Combine(new[] { root }.Concat(segments.Skip(1)).ToArray()));
            return null;
        }

        /// <summary>The roots (name, folder) of the provider with that authority, from the manifest and its paths xml.</summary>
        static List<(string name, string root)> RootsOf(Context context, string authority)
        {
            var roots = new List<(string, string)>();
            if (!File.Exists(Device.ManifestPath))
                return roots;
            var manifest = XDocument.Load(Device.ManifestPath);
            var provider = manifest.Descendants("provider").FirstOrDefault(p =>
                ((string)p.Attribute(AndroidNs + "authorities") ?? "").Split(';').Contains(authority));
            var meta = provider?.Elements("meta-data").FirstOrDefault(m => (string)m.Attribute(AndroidNs + "name") == "android.support.FILE_PROVIDER_PATHS");
            string resource = (string)meta?.Attribute(AndroidNs + "resource");
            // A provider without this meta-data gives no roots, so GetUriForFile fails with its
            // no-root message; the support library instead throws IllegalArgumentException naming
            // the missing meta-data.
            if (resource == null || !resource.StartsWith("@xml/"))
                return roots;
            string xml = Path.Combine(Device.AppFolder, "Resources", "xml", resource.Substring("@xml/".Length) + ".xml");
            if (!File.Exists(xml))
                return roots;
            foreach (var element in XDocument.Load(xml).Root.Elements())
            {
                string name = (string)element.Attribute("name");
                string sub = (string)element.Attribute("path") ?? "";
                string baseFolder;
                switch (element.Name.LocalName)
                {
                    case "root-path": baseFolder = "/"; break;
                    case "files-path": baseFolder = context.FilesDir.AbsolutePath; break;
                    // The cache folders are taken as a cache folder beside the files folder, where
                    // the support library asks the context for its cache directories.
                    case "cache-path": baseFolder = Path.Combine(Path.GetDirectoryName(context.FilesDir.AbsolutePath), "cache"); break;
                    case "external-path": baseFolder = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath; break;
                    case "external-files-path": baseFolder = context.GetExternalFilesDir(null).AbsolutePath; break;
                    case "external-cache-path": baseFolder = Path.Combine(Path.GetDirectoryName(context.GetExternalFilesDir(null).AbsolutePath), "cache"); break;
                    default: continue;
                }
                // An entry without a name is skipped, unlike the support library, which throws
                // IllegalArgumentException for an empty name.
                if (name == null)
                    continue;
                roots.Add((name, Path.GetFullPath(Path.Combine(baseFolder, sub))));
            }
            return roots;
        }
    }
}
