// Stand-in for the phone's screen: its size, the windows on it (the top activity's, dialogs') and what the user does to
// the views there (tap, type, check, pick a row, menu), each on the main thread, then waiting until the app is idle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static partial class Device
    {
        /// <summary>The screen's size in pixels (density 1, so dp and px agree).</summary>
        public static int ScreenWidth = 1080;
        public static int ScreenHeight = 1920;

        internal static readonly List<Window> ShownWindowsList = new List<Window>();

        /// <summary>Windows of their own on the screen (dialogs, sheets), the last on top.</summary>
        public static List<Window> ShownWindows
        {
            get { lock (ShownWindowsList) return new List<Window>(ShownWindowsList); }
        }

        /// <summary>
        /// The views on the screen: the top activity's window first, then each dialog's above it (a dialog of an activity
        /// further down stays behind the one in front).
        /// </summary>
        public static List<View> ScreenRoots
        {
            get
            {
                var roots = new List<View>();
                var activity = CurrentActivity;
                if (activity != null)
                    roots.Add(activity.Window.DecorView);
                foreach (var window in ShownWindows)
                {
                    var owner = ActivityOf(window.Context);
                    if (owner == null || owner == activity)
                        roots.Add(window.DecorView);
                }
                return roots;
            }
        }

        /// <summary>The activity a context is or wraps, else null.</summary>
        internal static Android.App.Activity ActivityOf(Android.Content.Context context)
        {
            while (context != null && !(context is Android.App.Activity))
                context = (context as Android.Content.ContextWrapper)?.BaseContext;
            return context as Android.App.Activity;
        }

        /// <summary>
        /// The view shown with the id name ("btnSave", "android:content") in the top window (a dialog over the activity
        /// takes the touches while it shows); null when none is shown there.
        /// </summary>
        public static View FindView(string idName)
        {
            int id = LayoutInflater.IdOfName(idName);
            if (id == 0)
                return null;
            return Run(() =>
            {
                var roots = ScreenRoots;
                return roots.Count == 0 ? null : FindShown(roots[roots.Count - 1], id);
            });
        }

        static View FindShown(View view, int id)
        {
            if (view.Visibility != ViewStates.Visible)
                return null;
            if (view.Id == id)
                return view;
            if (view is ViewGroup group)
                foreach (var child in group.Children)
                {
                    var found = FindShown(child, id);
                    if (found != null)
                        return found;
                }
            return null;
        }

        static View Need(string idName)
        {
            var view = FindView(idName);
            if (view == null)
                throw new ArgumentException("No view " + idName + " on the screen");
            return view;
        }

        /// <summary>Taps the view (x across it: 0 left edge, 1 right edge). False when it is not shown.</summary>
        public static bool Tap(string idName, float x = 0.5f)
        {
            var view = Need(idName);
            bool done = Run(() => view.Tap(x));
            WaitIdle();
            return done;
        }

        /// <summary>
        /// Types into a field as a person does: taps it, clears what it holds, then types each character (none when the
        /// tap left the field without the focus). Returns the field's text after.
        /// </summary>
        public static string Type(string idName, string text, bool clearFirst = true)
        {
            var field = Need(idName) as TextView ?? throw new ArgumentException(idName + " is no text field");
            Run(() =>
            {
                if (!field.IsFocused)
                    field.Tap();
            });
            WaitIdle();
            string result = Run(() =>
            {
                // Keys go to the focused field of the top window: a tap that opened a dialog or took no focus types nothing.
                var roots = ScreenRoots;
                if (!field.IsShown || !field.Enabled || !field.IsFocused || roots.Count == 0 || roots[roots.Count - 1] != field.RootView)
                    return field.Text;
                if (clearFirst)
                    field.ClearTyped();
                return field.Type(text);
            });
            WaitIdle();
            return result;
        }

        /// <summary>Taps a check box, switch or radio button (a compound button toggles; a radio only checks).</summary>
        public static bool Check(string idName)
        {
            var view = Need(idName);
            if (!(view is CompoundButton))
                throw new ArgumentException(idName + " is no check box, switch or radio button");
            return Tap(idName);
        }

        /// <summary>
        /// Taps a row of a list (its item's position, headers not counted), or a view inside that row by its id name.
        /// A spinner picks the item. False when there is no such row shown.
        /// </summary>
        public static bool TapRow(string listIdName, int row, string childIdName = null)
        {
            var view = Need(listIdName);
            bool done;
            if (view is AdapterView list)
            {
                done = Run(() =>
                {
                    if (childIdName == null)
                        return list.TapRow(row);
                    var rowView = (list as ListView)?.ItemRows.ElementAtOrDefault(row);
                    var child = rowView?.FindViewById(LayoutInflater.IdOfName(childIdName));
                    return child != null && child.Tap();
                });
            }
            else if (RowTappers.TryGetValue(view.GetType(), out var tapper) || (tapper = RowTappers.FirstOrDefault(p => p.Key.IsInstanceOfType(view)).Value) != null)
                done = Run(() => tapper(view, row, childIdName));
            else
                throw new ArgumentException(listIdName + " is no list");
            WaitIdle();
            return done;
        }

        /// <summary>How other lists (RecyclerView) tap their rows: given the list, the row and a child id name (or null).</summary>
        public static readonly Dictionary<Type, Func<View, int, string, bool>> RowTappers = new Dictionary<Type, Func<View, int, string, bool>>();

        /// <summary>Taps an item of the top activity's options menu (or "home", the up button).</summary>
        public static bool Menu(string itemIdName)
        {
            var activity = CurrentActivity ?? throw new InvalidOperationException("No activity on the screen");
            int id = itemIdName == "home" ? Android.Resource.Id.Home : LayoutInflater.IdOfName(itemIdName);
            bool done = Run(() => activity.SelectOptionsItem(id));
            WaitIdle();
            return done;
        }

        /// <summary>The screen as text: each window's views, one a line, indented by depth.</summary>
        public static string DescribeScreen()
        {
            return Run(() =>
            {
                var text = new StringBuilder();
                var roots = ScreenRoots;
                for (int i = 0; i < roots.Count; i++)
                {
                    text.AppendLine(i == 0 ? "[activity]" : "[window " + i + "]");
                    DescribeTree(roots[i], 0, text);
                }
                var keyboard = Android.Views.InputMethods.InputMethodManager.KeyboardShownFor;
                if (keyboard != null)
                    text.AppendLine("[keyboard for " + (LayoutInflater.NameOfId(keyboard.Id) ?? keyboard.GetType().Name) + "]");
                return text.ToString();
            });
        }

        /// <summary>Ways other parts of the stand-in describe their views on the screen (the first non-null answer wins).</summary>
        public static readonly List<Func<View, string>> ViewDescribers = new List<Func<View, string>>();

        static void DescribeTree(View view, int depth, StringBuilder text)
        {
            if (view.Visibility == ViewStates.Gone)
                return;
            string line = DescribeView(view);
            bool shown = line != null;
            if (shown)
                text.Append(' ', depth * 2).AppendLine(line);
            if (view is ViewGroup group)
                foreach (var child in group.Children)
                    DescribeTree(child, shown ? depth + 1 : depth, text);
        }

        /// <summary>One view as a line: class, id, then its text or state; null for a plain container without an id.</summary>
        public static string DescribeView(View view)
        {
            foreach (var describer in ViewDescribers)
            {
                string custom = describer(view);
                if (custom != null)
                    return custom;
            }
            string id = LayoutInflater.NameOfId(view.Id);
            var parts = new List<string> { view.GetType().Name };
            if (id != null)
                parts.Add("#" + id);
            switch (view)
            {
                case CompoundButton button:
                    parts.Add((button.Checked ? "[x] " : "[ ] ") + Quote(button.Text));
                    break;
                case EditText field:
                    parts.Add(Quote(field.Text));
                    if (!string.IsNullOrEmpty(field.Hint) && field.Text.Length == 0)
                        parts.Add("hint " + Quote(field.Hint));
                    if (field.Error != null)
                        parts.Add("error " + Quote(field.Error));
                    break;
                case TextView label:
                    parts.Add(Quote(label.Text));
                    if (label.Error != null)
                        parts.Add("error " + Quote(label.Error));
                    break;
                case ProgressBar bar:
                    if (bar.Indeterminate)
                        parts.Add("busy");
                    break;
                case ImageView image:
                    var picture = Android.Content.Res.Resources.Describe(image.ImageResource);
                    if (picture != null)
                        parts.Add("@" + picture.Value.type + "/" + picture.Value.name);
                    else if (image.Drawable is Android.Graphics.Drawables.BitmapDrawable bitmap && bitmap.Bitmap != null)
                        parts.Add("bitmap " + bitmap.Bitmap.Width + "x" + bitmap.Bitmap.Height);
                    break;
                case Android.Webkit.WebView web:
                    parts.Add("url " + web.Url);
                    break;
                case Spinner spinner:
                    parts.Add("selected " + spinner.SelectedItemPosition + " of " + spinner.Count);
                    break;
                case ListView list:
                    parts.Add(list.ItemRows.Count + " rows");
                    break;
            }
            if (view.Visibility == ViewStates.Invisible)
                parts.Add("(invisible)");
            if (!view.Enabled)
                parts.Add("(disabled)");
            if (view.IsFocused)
                parts.Add("(focused)");
            if (id == null && parts.Count == 1 && view is ViewGroup)
                return null;
            return string.Join(" ", parts);
        }

        static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
    }
}
