// Stand-in for Mono.Android's Android.App.Activity: the view side (content view, finding views, inflaters, window,
// focus, the options menu's items).
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        Window window;

        /// <summary>The activity's window, holding its content view.</summary>
        public virtual Window Window => window ?? (window = new Window(this));

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        /// <summary>The view holding the focus on the activity's screen (null when none).</summary>
        public View CurrentFocus => window?.CurrentFocus;

        /// <summary>
        /// The device taps an item of the options menu (or the up button, Android.Resource.Id.Home): the item's click
        /// listener, else OnOptionsItemSelected. False when the menu has no such item shown and enabled.
        /// </summary>
        public bool SelectOptionsItem(int itemId)
        {
            if (itemId == Android.Resource.Id.Home)
            {
                var home = new Menu(this).Add(0, itemId, 0, "Navigate up");
                OnOptionsItemSelected(home);
                return true;
            }
            var menu = OptionsMenu as Menu;
            if (!(menu?.FindItem(itemId) is MenuItem item) || !item.IsVisible || !item.IsEnabled)
                return false;
            if (menu.Callback == null)
                menu.Callback = OnOptionsItemSelected;
            item.Invoke();
            return true;
        }
    }
}
