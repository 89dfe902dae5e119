// Stand-in for Mono.Android's Android.Provider.Settings: the device's system settings tables.
using System.Collections.Generic;
using Android.Content;

namespace Android.Provider
{
    public sealed partial class Settings : Java.Lang.Object
    {
        public const string ActionAccessibilitySettings = "android.settings.ACCESSIBILITY_SETTINGS";

        static string Read(Dictionary<string, string> table, string name)
        {
            lock (table)
                return table.TryGetValue(name, out var value) ? value
                    : name == Secure.AndroidId && table == Device.SecureSettings ? Device.AndroidId : null;
        }

        static int ReadInt(Dictionary<string, string> table, string name) =>
            int.TryParse(Read(table, name), out int result) ? result : throw new SettingNotFoundException(name);

        public partial class Secure : Java.Lang.Object
        {
            public const string AccessibilityEnabled = "accessibility_enabled";
            public const string AndroidId = "android_id";
            public const string EnabledAccessibilityServices = "enabled_accessibility_services";

            /// <summary>
            /// The resolver argument is ignored and the value comes from the device's secure table,
            /// unlike Android, which reads the setting through the resolver it is given.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => Read(Device.SecureSettings, name);

            public static int GetInt(ContentResolver cr, string name) => ReadInt(Device.SecureSettings, name);
        }

        public sealed partial class System : Java.Lang.Object
        {
            /// <summary>Reads the system table; names Android moved to the secure table (android_id) are read there.</summary>
            public static string GetString(ContentResolver resolver, string name) =>
                name == Secure.AndroidId ? Read(Device.SecureSettings, name) : Read(Device.SystemSettings, name);
        }

        public partial class SettingNotFoundException : Android.Util.AndroidException
        {
            public SettingNotFoundException(string msg) : base(msg) { }
        }
    }
}
