// Stand-in for the support library's Android.Support.V4.App.FragmentManager: the fragments an activity hosts. Adding
// one brings it to its host's state: attached, created, its view made in its container, started.
using System.Collections.Generic;
using Android.Views;

namespace Android.Support.V4.App
{
    public partial class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host) { Host = host; }

        internal FragmentActivity Host { get; }

        /// <summary>Adds a fragment on the main thread once the current work is done, as a committed transaction.</summary>
        internal void Add(Fragment fragment, ViewGroup container, string tag)
        {
            Attach(fragment, tag);
            Device.Post(() => fragment.PerformAdd(Host, container));
        }

        /// <summary>Adds a fragment at once (a pager making its pages while it lays out).</summary>
        internal void AddNow(Fragment fragment, ViewGroup container, string tag)
        {
            Attach(fragment, tag);
            fragment.PerformAdd(Host, container);
        }

        void Attach(Fragment fragment, string tag)
        {
            if (fragment.Manager != null)
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            fragment.Manager = this;
            fragment.Tag = tag;
            fragments.Add(fragment);
        }

        internal void Remove(Fragment fragment)
        {
            if (!fragments.Remove(fragment))
                return;
            fragment.PerformRemove();
            fragment.Manager = null;
        }
    }
}
