// Stand-in for Mono.Android's Android.Content.ContentValues: column values for SQLiteDatabase.Insert and Update.
using System.Collections.Generic;

namespace Android.Content
{
    public partial class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public ContentValues() { }

        public void Put(string key, string value) => Values[key] = value;

        /// <summary>
        /// Put(int) keeps a long here, where Android stores an Integer.
        /// </summary>
        public void Put(string key, int value) => Values[key] = (long)value;

        public void Put(string key, long value) => Values[key] = value;
    }
}
