// Stand-in for Mono.Android's Android.OS.CancellationSignal: the type of a content query's last argument (the app
// passes none).
namespace Android.OS
{
    public sealed partial class CancellationSignal : Java.Lang.Object
    {
    }
}
