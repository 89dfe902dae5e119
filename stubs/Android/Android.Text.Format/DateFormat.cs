// Stand-in for Mono.Android's Android.Text.Format.DateFormat: the phone's clock format, from its locale.
using Android.Content;

namespace Android.Text.Format
{
    public partial class DateFormat : Java.Lang.Object
    {
        /// <summary>True when the phone's locale shows a 24-hour clock (en-GB does).</summary>
        public static bool Is24HourFormat(Context context) => Device.Locale.DateTimeFormat.ShortTimePattern.Contains("H");
    }
}
