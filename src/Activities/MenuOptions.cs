/*
 * Fixed integer ids, numbered 1 to 13 with one per menu entry, so code can switch on a named
 * option instead of a bare number.
 */
namespace Smart_SMS.Activities
{
    /// <summary>
    /// The ids of App.MenuItemList.
    /// </summary>
    public enum MenuOptions
    {
        BulkMsg = 1,
        Scheduled = 2,
        ServerData = 3,
        MessageText = 4,
        Profile = 5,
        Blacklisted = 6,
        Whitelisted = 7,
        Restricted = 8,
        DemoApp = 9,
        CallCenter = 10,
        WhatsApp = 11,
        BlackOut = 12,
        Update = 13
    }
}
