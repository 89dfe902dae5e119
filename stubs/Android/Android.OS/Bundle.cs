// Stand-in for Mono.Android's Android.OS.Bundle, IParcelable and IBinder: a map of named values carried by intents.
using System.Collections.Generic;

namespace Android.OS
{
    public partial interface IParcelable
    {
    }

    public partial interface IBinder
    {
    }

    public sealed partial class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle b)
        {
            if (b != null)
                PutAll(b);
        }

        public bool IsEmpty => values.Count == 0;

        public ICollection<string> KeySet() => new List<string>(values.Keys);

        public bool ContainsKey(string key) => key != null && values.ContainsKey(key);

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values)
                values[pair.Key] = pair.Value;
        }

        /// <summary>The raw value under a key (a string, int, string[], IParcelable, ...), null when absent.</summary>
        public object GetValue(string key) => key != null && values.TryGetValue(key, out var value) ? value : null;

        /// <summary>Stores a raw value (what PutExtra and the Put methods do).</summary>
        public void PutValue(string key, object value) => values[key] = value;

        public void PutInt(string key, int value) => values[key] = value;

        public void PutStringArray(string key, string[] value) => values[key] = value;

        /// <summary>The string under a key; a value of another type gives null (Android logs the mismatch).</summary>
        public string GetString(string key) => GetValue(key) as string;

        public Java.Lang.Object Get(string key) => GetValue(key) as Java.Lang.Object;

        public int GetInt(string key, int defaultValue = 0) => GetValue(key) is int i ? i : defaultValue;

        public string[] GetStringArray(string key) => GetValue(key) as string[];

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var pair in values)
                parts.Add(pair.Key + "=" + (pair.Value is string[] a ? "[" + string.Join(", ", a) + "]" : pair.Value));
            return "Bundle[{" + string.Join(", ", parts) + "}]";
        }
    }
}
