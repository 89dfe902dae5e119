// Stand-in for the phone's screen, as the support library's widgets show on it: one line per widget (its class, id and
// state), in the form of the other views' lines.
using System;
using Android.Views;

namespace Android
{
    public static partial class Device
    {
        /// <summary>Makes a widget class describe itself on the screen with the given state (null when not of that class).</summary>
        internal static void DescribeAs<T>(Func<T, string> state) where T : View
        {
            lock (ViewDescribers)
                ViewDescribers.Add(view => view is T widget ? SupportLine(view, state(widget)) : null);
        }

        static string SupportLine(View view, string state)
        {
            string id = LayoutInflater.NameOfId(view.Id);
            string line = view.GetType().Name + (id == null ? "" : " #" + id);
            if (!string.IsNullOrEmpty(state))
                line += " " + state;
            if (view.Visibility == ViewStates.Invisible)
                line += " (invisible)";
            if (!view.Enabled)
                line += " (disabled)";
            return line;
        }
    }
}
