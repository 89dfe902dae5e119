// Stand-in for Mono.Android's Java.Lang.Class: the Java name of a managed type (the name its attribute gives, else
// lower-case namespace and class name, as the manifest lists it).
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Java.Lang
{
    public sealed partial class Class : Object
    {
        static readonly ConcurrentDictionary<Type, Class> classes = new ConcurrentDictionary<Type, Class>();

        Class(Type type)
        {
            Type = type;
            Name = JavaName(type);
        }

        /// <summary>The managed type this class stands for.</summary>
        public Type Type { get; }

        public string Name { get; }

        public string CanonicalName => Name.Replace('$', '.');

        public string SimpleName => Type.Name;

        public static Class FromType(Type type) => classes.GetOrAdd(type, t => new Class(t));

        public override string ToString() => (Type.IsInterface ? "interface " : "class ") + Name;

        /// <summary>The Java name a managed type is known by: the Name of its component attribute or Register attribute,
        /// else its namespace in lower case and its name.</summary>
        public static string JavaName(Type type)
        {
            foreach (var attribute in type.GetCustomAttributes(false))
            {
                var property = attribute.GetType().GetProperty("Name", BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.PropertyType == typeof(string) &&
                    (attribute is Android.Runtime.RegisterAttribute || attribute.GetType().Namespace == "Android.App" || attribute.GetType().Namespace == "Android.Content"))
                {
                    var name = (string)property.GetValue(attribute);
                    if (!string.IsNullOrEmpty(name))
                        return name.Replace('/', '.');
                }
            }
            string simple = type.Name;
            for (var outer = type.DeclaringType; outer != null; outer = outer.DeclaringType)
                simple = outer.Name + "$" + simple;
            return string.IsNullOrEmpty(type.Namespace) ? simple : type.Namespace.ToLowerInvariant() + "." + simple;
        }

        /// <summary>Finds the managed type loaded for a Java name (full or ".Short" relative to the package).</summary>
        public static Type FindType(string javaName, string packageName = null)
        {
            if (string.IsNullOrEmpty(javaName))
                return null;
            if (javaName.StartsWith(".") && packageName != null)
                javaName = packageName + javaName;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (var type in types)
                {
                    if (type.IsAbstract || type.IsGenericTypeDefinition)
                        continue;
                    if (string.Equals(JavaName(type), javaName, StringComparison.Ordinal) ||
                        string.Equals(type.FullName, javaName, StringComparison.Ordinal))
                        return type;
                }
            }
            return null;
        }
    }
}
