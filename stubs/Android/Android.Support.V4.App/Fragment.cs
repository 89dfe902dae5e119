// Stand-in for the support library's Android.Support.V4.App.Fragment: a part of an activity's screen with its own
// lifecycle (OnCreate, OnCreateView) run by the FragmentManager that adds it.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public partial class Fragment : Java.Lang.Object
    {
        public Fragment() { }

        internal FragmentManager Manager;

        /// <summary>The activity the fragment is added to (null before it is added).</summary>
        public FragmentActivity Activity { get; private set; }

        public Context Context => Activity;

        /// <summary>The view OnCreateView made, or null.</summary>
        public View View { get; private set; }

        internal string Tag;

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnStart() { }

        public virtual void OnDestroy() { }

        internal void PerformAdd(FragmentActivity host, ViewGroup container)
        {
            Activity = host;
            OnCreate(null);
            PerformAttachView(container);
            PerformViewCreated();
            OnStart();
        }

        /// <summary>After the view is made, before the fragment starts (a dialog fragment makes its dialog here).</summary>
        internal virtual void PerformViewCreated() { }

        /// <summary>The fragment loses its view but stays added (a pager page out of reach).</summary>
        internal void PerformDetachView()
        {
            if (View != null && View.Parent is ViewGroup parent)
                parent.RemoveView(View);
            View = null;
        }

        /// <summary>The fragment gets a new view in the container (when it has none).</summary>
        internal void PerformAttachView(ViewGroup container)
        {
            if (View != null)
                return;
            View = OnCreateView(LayoutInflater.From(Activity), container, null);
            if (View != null && container != null)
                container.AddView(View);
        }

        internal virtual void PerformRemove()
        {
            if (View != null && View.Parent is ViewGroup parent)
                parent.RemoveView(View);
            OnDestroy();
            View = null;
            Activity = null;
        }
    }
}
