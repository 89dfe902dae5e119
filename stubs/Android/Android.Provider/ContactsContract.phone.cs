// Stand-in for Mono.Android's Android.Provider.ContactsContract (continued): the generic data columns and the phone
// number kinds of the contacts provider.
namespace Android.Provider
{
    public enum PhoneDataKind
    {
        Custom = 0,
        Home = 1,
        Mobile = 2,
        Work = 3,
        FaxWork = 4,
        FaxHome = 5,
        Pager = 6,
        Other = 7,
        Main = 12,
    }

    public sealed partial class ContactsContract
    {
        public sealed partial class CommonDataKinds
        {
            public sealed partial class BaseTypes
            {
                public static partial class InterfaceConsts
                {
                    public const string Data1 = "data1";
                    public const string Data2 = "data2";
                    public const string Data3 = "data3";
                }
            }
        }
    }
}
