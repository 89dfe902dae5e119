// Stand-in for Mono.Android's Android.Content.Res.Resources: the app's resources, found through the Resource class
// generated at build (Smart_SMS.Resource) and Android's own (Android.Resource).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        /// <summary>The generated class of the app's resource ids (nested Layout, Id, String, Drawable, ...).</summary>
        public static Type AppResourceClass
        {
            get
            {
                if (appResourceClass == null)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly == typeof(Resources).Assembly || assembly.IsDynamic)
                            continue;
                        var type = assembly.GetType("Smart_SMS.Resource", false);
                        if (type != null)
                        {
                            appResourceClass = type;
                            break;
                        }
                    }
                }
                return appResourceClass;
            }
            set { appResourceClass = value; byName = null; byId = null; }
        }
        static Type appResourceClass;

        static readonly Dictionary<string, string> ClassOfType = new Dictionary<string, string>
        {
            { "anim", "Animation" }, { "attr", "Attribute" }, { "dimen", "Dimension" }, { "bool", "Boolean" },
        };

        static Dictionary<string, int> byName;
        static Dictionary<int, (string type, string name)> byId;

        static void Load()
        {
            if (byName != null)
                return;
            var names = new Dictionary<string, int>(StringComparer.Ordinal);
            var ids = new Dictionary<int, (string, string)>();
            var type = AppResourceClass;
            if (type != null)
            {
                foreach (var nested in type.GetNestedTypes(BindingFlags.Public))
                {
                    string kind = nested.Name;
                    foreach (var pair in ClassOfType)
                        if (pair.Value == nested.Name)
                            kind = pair.Key;
                    kind = kind.ToLowerInvariant();
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(int))
                            continue;
                        int value = (int)field.GetValue(null);
                        names[kind + "/" + field.Name] = value;
                        if (!ids.ContainsKey(value))
                            ids[value] = (kind, field.Name);
                    }
                }
            }
            byId = ids;
            byName = names;
        }

        /// <summary>The id of a named resource of a type ("drawable", "string", ...), 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            // "type/name" and "package:type/name" forms
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                defPackage = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            if (defType == null)
                return 0;
            // Any other package, including null or another app's name, is looked up among this
            // app's own resources. Android looks in the package named.
            if (defPackage == "android")
                return AndroidIdentifier(name, defType);
            Load();
            int id;
            return byName.TryGetValue(defType + "/" + name, out id) ? id : 0;
        }

        static int AndroidIdentifier(string name, string defType)
        {
            var type = typeof(Resources).Assembly.GetType("Android.Resource", false);
            if (type == null)
                return 0;
            string cls = ClassOfType.ContainsKey(defType) ? ClassOfType[defType] : char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            var nested = type.GetNestedType(cls, BindingFlags.Public);
            if (nested == null)
                return 0;
            // Names match here ignoring case, where Android's lookup is exact.
            foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase) && field.FieldType == typeof(int))
                    return (int)field.GetValue(null);
            return 0;
        }

        /// <summary>The type ("layout", "drawable", ...) and name of a resource id of the app; null when unknown.</summary>
        public static (string type, string name)? Describe(int id)
        {
            Load();
            (string, string) found;
            return byId.TryGetValue(id, out found) ? found : ((string, string)?)null;
        }
    
        static Dictionary<string, string> values;

        /// <summary>
        /// A value from the app's Resources/values*.xml (unqualified folders), by type ("string", "color", "dimen",
        /// "bool", "integer", ...) and name; null when there is none.
        /// </summary>
        public static string ValueOf(string type, string name)
        {
            if (values == null)
            {
                var map = new Dictionary<string, string>(StringComparer.Ordinal);
                string folder = System.IO.Path.Combine(Device.AppFolder, "Resources", "values");
                if (System.IO.Directory.Exists(folder))
                {
                    foreach (var file in System.IO.Directory.GetFiles(folder, "*.xml"))
                    {
                        var root = System.Xml.Linq.XDocument.Load(file).Root;
                        foreach (var element in root.Elements())
                        {
                            string key = (string)element.Attribute("name");
                            if (key == null)
                                continue;
                            string kind = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                            map[kind + "/" + key] = element.Value;
                        }
                    }
                }
                values = map;
            }
            return values.TryGetValue(type + "/" + name, out var value) ? value : null;
        }

        /// <summary>Resolves a value reference ("@string/app_name") to its text; other text is given back as it is.</summary>
        public static string Resolve(string text)
        {
            if (text == null || !text.StartsWith("@") || text.IndexOf('/') < 0)
                return text;
            string type = text.Substring(1, text.IndexOf('/') - 1);
            string name = text.Substring(text.IndexOf('/') + 1);
            string value = ValueOf(type, name);
            return value == null ? text : Unescape(value);
        }

        static string Unescape(string raw)
        {
            string text = raw.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2);
            return text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\@", "@");
        }

        public string GetString(int id)
        {
            var found = Describe(id);
            if (found == null || found.Value.type != "string")
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            // Only the unqualified Resources/values folder is read. Android picks the value for
            // the current configuration, such as the locale.
            string value = ValueOf("string", found.Value.name);
            if (value == null)
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return Unescape(value);
        }

        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }
    }
}
