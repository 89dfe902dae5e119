// Stand-in for Mono.Android's Android.Views.ViewGroup: a view holding child views, with the layout params children carry.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public partial interface IViewManager
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }

    public partial class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        /// <summary>The children in order (what the screen walks).</summary>
        public IReadOnlyList<View> Children => children;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            var @params = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            AddView(child, index, @params);
        }

        public virtual void AddView(View child, int width, int height)
        {
            var @params = GenerateDefaultLayoutParams();
            @params.Width = width;
            @params.Height = height;
            AddView(child, -1, @params);
        }

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            // An index past the end is treated as "append" in this stub. Android throws
            // IndexOutOfBoundsException for an index greater than the child count.
            if (index < 0 || index > children.Count)
                children.Add(child);
            else
                children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            int index = children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = children[index];
            child.ForgetFocusIn(RootView);
            children.RemoveAt(index);
            child.Parent = null;
            OnViewRemoved(child);
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            while (children.Count > 0)
                RemoveViewAt(children.Count - 1);
        }

        public virtual void OnViewAdded(View child) { }

        public virtual void OnViewRemoved(View child) { }

        bool itemsChanged;

        /// <summary>Marks the items of an adapter-backed group (a list's rows, a pager's pages) out of date and asks for a
        /// layout pass, which makes them again (LayoutItems).</summary>
        internal void RequestItemLayout()
        {
            itemsChanged = true;
            RequestLayout();
        }

        private protected virtual void LayoutItems() { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (!itemsChanged)
                return;
            itemsChanged = false;
            LayoutItems();
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>The params a child inflated into this group gets from its layout_ attributes.</summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected internal override View FindViewTraversal(int id)
        {
            if (id == Id)
                return this;
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source)
            {
                Width = source.Width;
                Height = source.Height;
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = Dimension(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_width"));
                Height = Dimension(attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_height"));
            }

            public int Width { get; set; }

            public int Height { get; set; }

            /// <summary>A layout size: match_parent, wrap_content or a dimension (dp and sp as pixels at density 1).</summary>
            internal static int Dimension(string value)
            {
                // A missing layout_width or layout_height gives WrapContent in this stub.
                // Android's LayoutParams constructor throws when either attribute is missing.
                if (string.IsNullOrEmpty(value))
                    return WrapContent;
                switch (value)
                {
                    case "match_parent":
                    case "fill_parent":
                        return MatchParent;
                    case "wrap_content":
                        return WrapContent;
                }
                value = Android.Content.Res.Resources.Resolve(value);
                // Only trailing letters are stripped, so any unit counts as pixels at density 1.
                // For example, "12in" and "12mm" both give 12, whereas Android converts physical
                // units. Fractions are also truncated, so "1.7dp" gives 1.
                string number = value.TrimEnd('a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z');
                return float.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float size) ? (int)size : WrapContent;
            }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (attrs == null)
                    return;
                // layout_marginHorizontal and layout_marginVertical are not read, unlike Android.
                // Start and end are used only when left or right is absent, whatever the layout
                // direction.
                int all = Dimension(attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "layout_margin") ?? "0dp");
                LeftMargin = Margin(attrs, "layout_marginLeft", "layout_marginStart", all);
                TopMargin = Margin(attrs, "layout_marginTop", null, all);
                RightMargin = Margin(attrs, "layout_marginRight", "layout_marginEnd", all);
                BottomMargin = Margin(attrs, "layout_marginBottom", null, all);
            }

            static int Margin(IAttributeSet attrs, string name, string other, int fallback)
            {
                string value = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, name);
                if (value == null && other != null)
                    value = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, other);
                return value == null ? fallback : Dimension(value);
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
