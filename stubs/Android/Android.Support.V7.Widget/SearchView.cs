// Stand-in for the support library's Android.Support.V7.Widget.SearchView: the search box of a menu item; typing a query
// raises QueryTextChange.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    public partial class SearchView : LinearLayout
    {
        static SearchView()
        {
            Device.DescribeAs<SearchView>(s => "\"" + s.Query + "\"");
        }

        public SearchView(Context context) : base(context) { }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int MaxWidth { get; set; }

        public string Query { get; private set; } = "";

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        /// <summary>Sets the query (the device's typing does this), raising QueryTextChange (the app submits nothing).</summary>
        public void SetQuery(string query, bool submit)
        {
            query = query ?? "";
            if (query == Query)
                return;
            Query = query;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, query));
        }

        public partial class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }
    }
}
