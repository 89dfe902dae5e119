// Stand-in for Mono.Android's Android.Opengl namespace (GLES20); the app imports it and calls nothing in it.
namespace Android.Opengl
{
    public partial class GLES20 : Java.Lang.Object
    {
        GLES20() { }
    }
}
