using Android.Content;

namespace evroren.smartsms
{
    /// <summary>
    /// The app's file provider (manifest authority "evroren.smartsms.fileprovider"): files are handed to other apps
    /// as content URIs.
    /// </summary>
    public class FilesProvider : Android.Support.V4.Content.FileProvider
    {
        public const string Authority = "evroren.smartsms.fileprovider";

        public static Android.Net.Uri GetPhotoUri(Context Context, Java.IO.File File)
        {
            return GetUriForFile(Context, Authority, File);
        }

        /// <summary>
        /// A file URI or a bare path becomes the provider's content URI; a content URI is given back as it is.
        /// </summary>
        public static Android.Net.Uri GetPhotoUri(Context Context, Android.Net.Uri Uri)
        {
            if (Uri.Scheme == "content")
                return Uri;

            return GetPhotoUri(Context, new Java.IO.File(Uri.Path));
        }
    }
}
