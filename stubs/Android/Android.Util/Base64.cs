// Stand-in for Mono.Android's Android.Util.Base64: Base64 text of bytes with Android's flags (no padding, no line
// breaks).
using System;
using System.Text;

namespace Android.Util
{
    [Flags]
    public enum Base64Flags
    {
        NoPadding = 1,
        NoWrap = 2,
    }

    public partial class Base64 : Java.Lang.Object
    {
        const int LineLength = 76;

        /// <summary>Encodes the bytes; unless NoWrap, lines of 76 characters each end with "\n".</summary>
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            if (input == null)
                throw new Java.Lang.NullPointerException("input");
            string text = Convert.ToBase64String(input);
            if ((flags & Base64Flags.NoPadding) != 0)
                text = text.TrimEnd('=');
            if ((flags & Base64Flags.NoWrap) != 0 || text.Length == 0)
                return text;
            var wrapped = new StringBuilder();
            for (int i = 0; i < text.Length; i += LineLength)
                wrapped.Append(text, i, Math.Min(LineLength, text.Length - i)).Append('\n');
            return wrapped.ToString();
        }
    }
}
