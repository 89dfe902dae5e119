// Stand-in for Mono.Android's Android.Graphics.Drawables.Shapes namespace (OvalShape); the app imports it and calls
// nothing in it.
namespace Android.Graphics.Drawables.Shapes
{
    public partial class OvalShape : Java.Lang.Object
    {
        public OvalShape() { }
    }
}
