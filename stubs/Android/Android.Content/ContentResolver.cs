// Stand-in for Mono.Android's Android.Content.ContentResolver: the device's content providers (contacts, call log).
using System;
using Android.Database;

namespace Android.Content
{
    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>Answers a query on a content Uri from the provider that serves its authority.</summary>
        public virtual ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var provider = FindProvider(uri);
            if (provider == null)
                return null;
            return provider(uri, projection, selection, selectionArgs, sortOrder);
        }

        public delegate ICursor QueryHandler(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);

        static readonly System.Collections.Generic.Dictionary<string, QueryHandler> providers = new System.Collections.Generic.Dictionary<string, QueryHandler>();

        /// <summary>Registers what answers queries for a content authority (e.g. "com.android.contacts").</summary>
        public static void RegisterProvider(string authority, QueryHandler handler)
        {
            lock (providers) providers[authority] = handler;
        }

        static QueryHandler FindProvider(Android.Net.Uri uri)
        {
            lock (providers)
            {
                QueryHandler handler;
                return uri != null && uri.Authority != null && providers.TryGetValue(uri.Authority, out handler) ? handler : null;
            }
        }
    }
}
