// Stand-in for Mono.Android's Android.Content.ContentProviderOperation and ContentProviderResult: one insert of a
// batch given to ContentResolver.ApplyBatch, whose values may refer back to the results of earlier operations.
using System.Collections.Generic;

namespace Android.Content
{
    public partial class ContentProviderOperation : Java.Lang.Object
    {
        internal Android.Net.Uri Uri { get; private set; }
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly Dictionary<string, int> BackReferences = new Dictionary<string, int>();

        ContentProviderOperation() { }

        /// <summary>
        /// Only insert operations can be built in this stub, unlike Android, which also builds
        /// update, delete and assert operations.
        /// </summary>
        public static Builder NewInsert(Android.Net.Uri uri) => new Builder(uri);

        /// <summary>The values of the insert, with each back reference set to the id the earlier result's Uri ends
        /// with.</summary>
        internal ContentValues ResolveValues(ContentProviderResult[] results, int index)
        {
            var values = new ContentValues();
            foreach (var pair in Values)
                values.Values[pair.Key] = pair.Value;
            foreach (var pair in BackReferences)
            {
                if (pair.Value >= index)
                    throw new OperationApplicationException("asked for back ref " + pair.Value + " but there are only " + index + " back refs");
                values.Values[pair.Key] = long.Parse(results[pair.Value].Uri.LastPathSegment);
            }
            return values;
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly ContentProviderOperation operation = new ContentProviderOperation();

            internal Builder(Android.Net.Uri uri) { operation.Uri = uri; }

            public Builder WithValue(string key, Java.Lang.Object value)
            {
                object plain = Java.Lang.Object.Unwrap(value);
                // Ints become longs and bools become 1 or 0 here, unlike Android, which keeps the
                // Integer or Boolean as given.
                operation.Values[key] = plain is int number ? (long)number : plain is bool flag ? (flag ? 1L : 0L) : plain;
                return this;
            }

            public Builder WithValueBackReference(string key, int previousResult)
            {
                operation.BackReferences[key] = previousResult;
                return this;
            }

            public ContentProviderOperation Build() => operation;
        }
    }

    public partial class ContentProviderResult : Java.Lang.Object
    {
        public ContentProviderResult(Android.Net.Uri uri) { Uri = uri; }

        public Android.Net.Uri Uri { get; }
    }

    public partial class OperationApplicationException : Android.Util.AndroidException
    {
        public OperationApplicationException(string message) : base(message) { }
    }
}
