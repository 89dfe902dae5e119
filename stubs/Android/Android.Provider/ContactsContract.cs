// Stand-in for Mono.Android's Android.Provider.ContactsContract: the names of the contacts provider's Uris and columns.
using Android.Net;

namespace Android.Provider
{
    public sealed partial class ContactsContract : Java.Lang.Object
    {
        public const string Authority = "com.android.contacts";

        public sealed partial class Contacts : Java.Lang.Object
        {
            public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/contacts");
            public static readonly Uri ContentVcardUri = Uri.Parse("content://com.android.contacts/contacts/as_vcard");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string PhotoThumbnailUri = "photo_thumb_uri";
            }
        }

        public sealed partial class RawContacts : Java.Lang.Object
        {
            public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/raw_contacts");
            public const string ContentType = "vnd.android.cursor.dir/raw_contact";

            public static partial class InterfaceConsts
            {
                public const string AccountName = "account_name";
                public const string AccountType = "account_type";
            }
        }

        public sealed partial class Data : Java.Lang.Object
        {
            public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/data");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string ContactId = "contact_id";
                public const string LookupKey = "lookup";
                public const string Mimetype = "mimetype";
                public const string RawContactId = "raw_contact_id";
            }
        }

        public sealed partial class PhoneLookup : Java.Lang.Object
        {
            public static readonly Uri ContentFilterUri = Uri.Parse("content://com.android.contacts/phone_lookup");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
            }
        }

        public sealed partial class CommonDataKinds : Java.Lang.Object
        {
            public sealed partial class BaseTypes
            {
                public static partial class InterfaceConsts
                {
                    public const string Data = "data1";
                }
            }

            public sealed partial class Phone : Java.Lang.Object
            {
                public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/data/phones");
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public const string Number = "data1";

                public static partial class InterfaceConsts
                {
                    public const string Type = "data2";
                    public const string Label = "data3";
                }
            }

            public sealed partial class StructuredName : Java.Lang.Object
            {
                public const string ContentItemType = "vnd.android.cursor.item/name";
                public const string GivenName = "data2";
                public const string FamilyName = "data3";
            }
        }

        public sealed partial class Intents : Java.Lang.Object
        {
            public sealed partial class Insert : Java.Lang.Object
            {
                public const string Phone = "phone";
            }
        }
    }
}
