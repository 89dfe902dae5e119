// Part of the stand-in for Mono.Android's Android.Views: a window's layout pass. Views get plain frames from their layout
// params, and Layout (so OnLayout, where lists make their rows) as on Android; nothing is measured for real.
using Android.Widget;

namespace Android.Views
{
    internal static class LayoutPass
    {
        const int Line = 48;

        public static void Run(View root, int left, int top, int right, int bottom) => Place(root, left, top, right, bottom);

        static void Place(View view, int l, int t, int r, int b)
        {
            view.Layout(l, t, r, b);
            if (view is ViewGroup group)
                PlaceChildren(group);
        }

        static void PlaceChildren(ViewGroup group)
        {
            // Padding is never read here, so children start at the group's own corner; Android
            // lays them out inside the group's padding.
            int width = group.Width, height = group.Height;
            var children = new System.Collections.Generic.List<View>(group.Children);
            if (Stacks(group))
            {
                int y = 0;
                foreach (var child in children)
                {
                    if (child.Visibility == ViewStates.Gone)
                        continue;
                    Margins(child, out int ml, out int mt, out int mr, out int mb);
                    int w = WidthOf(child, width - ml - mr);
                    int h = HeightOf(child, w, height - y - mt - mb);
                    Place(child, ml, y + mt, ml + w, y + mt + h);
                    y += mt + h + mb;
                }
            }
            else if (group is LinearLayout row)
            {
                float weights = 0;
                int used = 0;
                foreach (var child in children)
                {
                    if (child.Visibility == ViewStates.Gone)
                        continue;
                    Margins(child, out int ml, out _, out int mr, out _);
                    float weight = (child.LayoutParameters as LinearLayout.LayoutParams)?.Weight ?? 0;
                    weights += weight;
                    used += ml + mr + (weight > 0 ? 0 : WidthOf(child, width, true));
                }
                if (row.WeightSum > 0)
                    weights = row.WeightSum;
                int spare = System.Math.Max(0, width - used);
                int x = 0;
                foreach (var child in children)
                {
                    if (child.Visibility == ViewStates.Gone)
                        continue;
                    Margins(child, out int ml, out int mt, out int mr, out int mb);
                    float weight = (child.LayoutParameters as LinearLayout.LayoutParams)?.Weight ?? 0;
                    int w = weight > 0 && weights > 0 ? (int)(spare * weight / weights) : WidthOf(child, width, true);
                    w = System.Math.Min(w, System.Math.Max(0, width - x - ml - mr));
                    int h = HeightOf(child, w, height - mt - mb);
                    Place(child, x + ml, mt, x + ml + w, mt + h);
                    x += ml + w + mr;
                }
            }
            else
            {
                // Every other group, RelativeLayout included, puts each child at its margins from
                // the top-left corner; Android would apply that layout's own rules and gravity.
                foreach (var child in children)
                {
                    if (child.Visibility == ViewStates.Gone)
                        continue;
                    Margins(child, out int ml, out int mt, out int mr, out int mb);
                    int w = WidthOf(child, width - ml - mr);
                    int h = HeightOf(child, w, height - mt - mb);
                    Place(child, ml, mt, ml + w, mt + h);
                }
            }
        }

        static void Margins(View child, out int left, out int top, out int right, out int bottom)
        {
            var margins = child.LayoutParameters as ViewGroup.MarginLayoutParams;
            left = margins?.LeftMargin ?? 0;
            top = margins?.TopMargin ?? 0;
            right = margins?.RightMargin ?? 0;
            bottom = margins?.BottomMargin ?? 0;
        }

        static int WidthOf(View child, int available, bool inRow = false)
        {
            available = System.Math.Max(0, available);
            int wanted = child.LayoutParameters?.Width ?? ViewGroup.LayoutParams.MatchParent;
            if (wanted >= 0)
                return System.Math.Min(wanted, available == 0 ? wanted : System.Math.Max(available, wanted));
            if (wanted == ViewGroup.LayoutParams.MatchParent && !inRow)
                return available;
            if (child is TextView text)
                return System.Math.Min(available, 32 + 9 * System.Math.Max(text.Text.Length, (text.Hint ?? "").Length));
            if (child is ViewGroup && !inRow)
                return available;
            return System.Math.Min(available, Line);
        }

        static int HeightOf(View child, int width, int available)
        {
            int wanted = child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent;
            if (wanted >= 0)
                return wanted;
            if (wanted == ViewGroup.LayoutParams.MatchParent && available > 0)
                return available;
            return ContentHeight(child, width);
        }

        /// <summary>The height a view's content wants: a line for a plain view, its children's for a group.</summary>
        static int ContentHeight(View view, int width)
        {
            if (!(view is ViewGroup group))
                return Line;
            int total = 0, tallest = 0;
            foreach (var child in group.Children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                Margins(child, out _, out int mt, out _, out int mb);
                int wanted = child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent;
                int h = (wanted >= 0 ? wanted : ContentHeight(child, width)) + mt + mb;
                total += h;
                tallest = System.Math.Max(tallest, h);
            }
            return Stacks(group) ? total : tallest;
        }

        /// <summary>True for a group that stacks its children top to bottom (a vertical LinearLayout, a list).</summary>
        static bool Stacks(ViewGroup group) => group is LinearLayout linear && linear.Orientation == Orientation.Vertical || group is AbsListView;
    }
}
