// Stand-in for the support library's Android.Support.V4.Widget.SwipeRefreshLayout: pull-to-refresh around a list. The
// device's pull shows the spinner and tells the listener; the app hides the spinner with Refreshing = false.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public partial class SwipeRefreshLayout : ViewGroup
    {
        IOnRefreshListener listener;

        static SwipeRefreshLayout()
        {
            Device.DescribeAs<SwipeRefreshLayout>(s => s.Refreshing ? "(refreshing)" : null);
        }

        public SwipeRefreshLayout(Context context) : base(context) { }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Whether the refresh spinner shows.</summary>
        public bool Refreshing { get; set; }

        public int[] ColorSchemeResources { get; private set; }

        public void SetOnRefreshListener(IOnRefreshListener listener) => this.listener = listener;

        public void SetColorSchemeResources(params int[] colorResIds) => ColorSchemeResources = colorResIds;

        /// <summary>The user pulls the list down: unless it is already refreshing, the spinner shows and the listener runs.</summary>
        public void PullToRefresh()
        {
            Device.Run(() =>
            {
                if (Refreshing || !Enabled)
                    return;
                Refreshing = true;
                listener?.OnRefresh();
            });
        }

        public partial interface IOnRefreshListener
        {
            void OnRefresh();
        }
    }
}
