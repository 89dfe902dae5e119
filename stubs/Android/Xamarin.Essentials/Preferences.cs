// Stand-in for Xamarin.Essentials.Preferences: the app's key-value settings, kept as Android keeps them, in the
// shared preferences file "<package>.xamarinessentials.xml" in the device's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static partial class Preferences
    {
        /// <summary>
        /// Every Put or Read loads the whole file into a map from name to type and value under this
        /// one lock, and every Put writes the whole map back, so edits made to the file between
        /// calls are seen at once; elements without a name attribute are skipped.
        /// </summary>
        static readonly object Gate = new object();

        /// <summary>The file the preferences live in.</summary>
        public static string FilePath => Path.Combine(Android.Device.DataFolder, "data", Android.Device.PackageName, "shared_prefs",
            Android.Device.PackageName + ".xamarinessentials.xml");

        static Dictionary<string, (string type, string value)> Load()
        {
            var map = new Dictionary<string, (string, string)>();
            if (!File.Exists(FilePath))
                return map;
            var root = XDocument.Load(FilePath).Root;
            foreach (var element in root.Elements())
            {
                string name = (string)element.Attribute("name");
                if (name == null)
                    continue;
                string value = element.Name.LocalName == "string" ? element.Value : (string)element.Attribute("value");
                map[name] = (element.Name.LocalName, value);
            }
            return map;
        }

        static void Save(Dictionary<string, (string type, string value)> map)
        {
            var root = new XElement("map");
            foreach (var pair in map)
            {
                var element = new XElement(pair.Value.type, new XAttribute("name", pair.Key));
                if (pair.Value.type == "string")
                    element.Value = pair.Value.value;
                else
                    element.Add(new XAttribute("value", pair.Value.value));
                root.Add(element);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(FilePath);
        }

        static void Put(string key, string type, string value)
        {
            lock (Gate)
            {
                var map = Load();
                if (value == null)
                    map.Remove(key);
                else
                    map[key] = (type, value);
                Save(map);
            }
        }

        static string Read(string key, string type)
        {
            lock (Gate)
            {
                var map = Load();
                if (!map.TryGetValue(key, out var entry))
                    return null;
                // A value stored under another type is a ClassCastException on Android; Essentials then gives the default.
                return entry.type == type ? entry.value : null;
            }
        }

        public static void Set(string key, string value) => Put(key, "string", value);

        public static void Set(string key, bool value) => Put(key, "boolean", value ? "true" : "false");

        public static void Set(string key, int value) => Put(key, "int", value.ToString(CultureInfo.InvariantCulture));

        public static string Get(string key, string defaultValue) => Read(key, "string") ?? defaultValue;

        public static bool Get(string key, bool defaultValue)
        {
            string value = Read(key, "boolean");
            return value == null ? defaultValue : value == "true";
        }

        public static int Get(string key, int defaultValue)
        {
            string value = Read(key, "int");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
