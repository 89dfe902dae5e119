// Stand-in for the support library's Android.Support.V4.Content.ContextCompat: context helpers that work on every SDK.
using System.Globalization;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        /// <summary>The drawable of a resource id; an unknown id (0) throws as Android does.</summary>
        public static Drawable GetDrawable(Context context, int id) => Drawable.FromResource(context, id);

        /// <summary>The ARGB value of a colour resource of the app (values/colors.xml), following @color references.</summary>
        public static int GetColor(Context context, int id)
        {
            var found = Resources.Describe(id);
            if (found == null || found.Value.type != "color")
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return ColorOf(found.Value.name, 0);
        }

        static int ColorOf(string name, int depth)
        {
            string value = Resources.ValueOf("color", name)?.Trim();
            if (value == null || depth > 8)
                throw new Resources.NotFoundException("Color resource " + name);
            if (value.StartsWith("@color/"))
                return ColorOf(value.Substring("@color/".Length), depth + 1);
            string hex = value.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = new System.Text.StringBuilder();
                foreach (char c in hex)
                    wide.Append(c).Append(c);
                hex = wide.ToString();
            }
            if (hex.Length == 6)
                hex = "FF" + hex;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
                throw new Resources.NotFoundException("Color resource " + name + " is not a colour: " + value);
            return unchecked((int)argb);
        }
    }
}
