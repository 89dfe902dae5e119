// Stand-in for Mono.Android's Android.Content.ContentResolver: the device's content providers (contacts, call log).
using Android.Database;

namespace Android.Content
{
    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>Answers a query on a content Uri from the device's provider of its authority (see PhoneStore); null
        /// for any other.</summary>
        public virtual ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            uri != null && PhoneStore.Serves(uri.Authority) ? PhoneStore.Query(uri, projection, selection, selectionArgs, sortOrder, null, null) : null;
    }
}
