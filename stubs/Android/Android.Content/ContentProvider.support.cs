// Stand-in for Mono.Android's Android.Content.ContentProvider: the base of a provider the manifest declares (the support
// library's FileProvider, which the app's FilesProvider derives from).
namespace Android.Content
{
    public abstract partial class ContentProvider : Java.Lang.Object
    {
    }
}
