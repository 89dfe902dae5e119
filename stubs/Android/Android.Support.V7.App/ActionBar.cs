// Stand-in for the support library's Android.Support.V7.App.ActionBar: the title bar of an AppCompatActivity (the
// window's, or a Toolbar's). With home-as-up on, pressing its home button reaches the activity as the options item
// Android.Resource.Id.Home.
using Android.App;
using Android.Support.V7.Widget;

namespace Android.Support.V7.App
{
    public partial class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        readonly Toolbar toolbar;

        internal ActionBar(Activity activity, Toolbar toolbar)
        {
            this.activity = activity;
            this.toolbar = toolbar;
            if (toolbar != null)
            {
                toolbar.Title = activity.Title;
                toolbar.NavigationPressed = PressHome;
            }
        }

        /// <summary>The title shown in the bar (the activity's title).</summary>
        public string Title
        {
            get => activity.Title;
            set
            {
                activity.Title = value;
                if (toolbar != null)
                    toolbar.Title = value;
            }
        }

        public bool DisplayHomeAsUp { get; private set; }

        public int HomeAsUpIndicator { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;

        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;

        /// <summary>The user presses the bar's home (up) button: the activity gets OnOptionsItemSelected(Home) when it shows one.</summary>
        public void PressHome()
        {
            if (!DisplayHomeAsUp)
                return;
            Device.Run(() => activity.OnOptionsItemSelected(new Android.Views.Menu(activity).Add(0, Android.Resource.Id.Home, 0, "Navigate up")));
        }
    }
}
