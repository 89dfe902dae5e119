// Stand-in for Mono.Android's Android.Provider.MediaStore: the device's gallery (the media provider's image rows and
// their files).
using Android.Content;
using Android.Graphics;
using Android.Net;

namespace Android.Provider
{
    public sealed partial class MediaStore : Java.Lang.Object
    {
        public const string Authority = "media";

        public partial class MediaColumns : Java.Lang.Object
        {
            public const string Data = "_data";
        }

        public sealed partial class Files : Java.Lang.Object
        {
            public partial class FileColumns : Java.Lang.Object
            {
                public const string Data = "_data";
            }
        }

        public sealed partial class Images : Java.Lang.Object
        {
            public sealed partial class Media : Java.Lang.Object
            {
                public static readonly Uri ExternalContentUri = Uri.Parse("content://media/external/images/media");

                public static partial class InterfaceConsts
                {
                    public const string Data = "_data";
                }

                /// <summary>Decodes the picture a Uri names (gallery, file or file provider); null when it is no picture.</summary>
                public static Bitmap GetBitmap(ContentResolver cr, Uri url)
                {
                    using (var input = cr.OpenInputStream(url))
                        return BitmapFactory.DecodeStream(input);
                }
            }
        }
    }
}
