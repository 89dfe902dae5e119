// Stand-in for Mono.Android's Android.Graphics.BitmapFactory.DecodeResource: a drawable of the app's Resources folder as a Bitmap.
using System;
using System.IO;
using System.Linq;

namespace Android.Graphics
{
    public partial class BitmapFactory
    {
        /// <summary>Decodes the drawable's picture file in the output's Resources folder; null when it has none or it cannot be read.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            var found = Android.Content.Res.Resources.Describe(id);
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (found == null || !Directory.Exists(folder))
                return null;
            string file = Directory.GetDirectories(folder, found.Value.type + "*")
                .SelectMany(x => Directory.GetFiles(x, found.Value.name + ".*"))
                .FirstOrDefault(x => !x.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
            return file == null ? null : DecodeFile(file);
        }
    }
}
