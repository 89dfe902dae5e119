// Stand-in for Mono.Android's Android.Views.View: the base of everything on the screen.
using Android.Content;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
    }
}
