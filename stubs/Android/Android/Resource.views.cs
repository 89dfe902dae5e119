// Stand-in for Mono.Android's Android.Resource: the ids and layouts of Android's own list items, with Android's values.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleDropDownItem1Line = 0x0109000a;
        }
    }
}
