// The start's screen commands: reading what the phone shows (activity, title, views, rows, menus, dialogs, snackbar,
// toasts) and acting on it by view id names (through Smart_SMS.Resource.Id), as a person's finger does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;

namespace Phone
{
    public static partial class Console
    {
        static int toastsSeen;

        #region Reading

        static string Screen()
        {
            var text = new StringBuilder();
            var outside = Device.OutsideApp;
            if (outside != null)
                text.Append("another app in front: ").Append(OneLine(outside.ToString())).Append(" (back returns)\n");
            var activity = Device.CurrentActivity;
            if (activity == null)
                text.Append("(home screen: no activity of the app)\n");
            else
            {
                text.Append(Device.Run(() =>
                {
                    var views = new StringBuilder();
                    views.Append(activity.GetType().Name).Append(" \"").Append(OneLine(activity.Title)).Append("\"\n");
                    var roots = Device.ScreenRoots;
                    for (int i = 0; i < roots.Count; i++)
                    {
                        if (i > 0)
                            views.Append("dialog:\n");
                        Tree(roots[i], 1, views);
                    }
                    var keyboard = Android.Views.InputMethods.InputMethodManager.KeyboardShownFor;
                    if (keyboard != null)
                        views.Append("keyboard up for ").Append(LayoutInflater.NameOfId(keyboard.Id) ?? keyboard.GetType().Name).Append('\n');
                    return views.ToString();
                }));
                text.Append(Menus(activity));
            }
            var snackbar = Snackbar.Showing;
            if (snackbar != null)
                text.Append("snackbar: \"").Append(OneLine(snackbar.Text)).Append('"')
                    .Append(snackbar.ActionText == null ? "" : " [" + snackbar.ActionText + "]").Append('\n');
            var toasts = Device.RecordsOf("toast");
            if (toasts.Count < toastsSeen)
                toastsSeen = 0;
            foreach (var toast in toasts.Skip(toastsSeen))
                text.Append("toast: \"").Append(OneLine(toast.Text)).Append("\"\n");
            toastsSeen = toasts.Count;
            return text.ToString();
        }

        /// <summary>A view and those in it, one a line, indented by depth; the rows of a list marked with their position
        /// (what "item" and "swipe" take). Plain containers without an id are left out (their views are not).</summary>
        static void Tree(View view, int depth, StringBuilder text)
        {
            if (view.Visibility == ViewStates.Gone)
                return;
            string line = Device.DescribeView(view);
            if (line != null)
                text.Append(' ', depth * 2).Append(OneLine(line)).Append('\n');
            int inner = line != null ? depth + 1 : depth;
            if (view is Android.Webkit.WebView web && web.PageHtml != null)
                text.Append(' ', inner * 2).Append("page: ").Append(OneLine(web.PageText)).Append('\n')
                    .Append(' ', inner * 2).Append("links: ").Append(string.Join(" ", web.Links)).Append('\n');
            if (!(view is ViewGroup group))
                return;
            List<View> rows = view is RecyclerView list ? list.Holders.Select(h => h.ItemView).ToList()
                : view is ListView listView ? listView.ItemRows.ToList() : null;
            foreach (var child in group.Children.ToList())
            {
                int row = rows?.IndexOf(child) ?? -1;
                if (row >= 0)
                {
                    if (child.Visibility == ViewStates.Gone)
                        continue;
                    text.Append(' ', inner * 2).Append("row ").Append(row).Append(":\n");
                    Tree(child, inner + 1, text);
                }
                else
                    Tree(child, inner, text);
            }
        }

        /// <summary>The items one can pick with "menu": the options menu, then the drawers' and bottom bars' items.</summary>
        static string Menus(Activity activity)
        {
            return Device.Run(() =>
            {
                var text = new StringBuilder();
                if (activity.OptionsMenu is Android.Views.Menu options && options.HasVisibleItems)
                    text.Append("menu: ").Append(Items(options)).Append('\n');
                foreach (var (view, menu) in NavigationMenus())
                    text.Append(view.GetType().Name).Append(' ').Append(LayoutInflater.NameOfId(view.Id) ?? "").Append(" items: ")
                        .Append(Items(menu)).Append('\n');
                return text.ToString();
            });
        }

        static string Items(IMenu menu)
        {
            var items = new List<string>();
            foreach (var item in ((Android.Views.Menu)menu).Items)
            {
                if (!item.IsVisible)
                    continue;
                string id = LayoutInflater.NameOfId(item.ItemId) ?? item.ItemId.ToString();
                string entry = id + " \"" + OneLine(item.ToString()) + "\"";
                if (!item.IsEnabled)
                    entry += " (disabled)";
                if (item.IsCheckable && item.IsChecked)
                    entry += " (checked)";
                items.Add(entry);
                if (item.HasSubMenu)
                    items.Add("[" + Items(item.SubMenu) + "]");
            }
            return string.Join(", ", items);
        }

        /// <summary>The drawer panels and bottom bars of the screen with their menus (on the main thread).</summary>
        static List<(View view, IMenu menu)> NavigationMenus()
        {
            var found = new List<(View, IMenu)>();
            void Walk(View view)
            {
                if (view.Visibility == ViewStates.Gone)
                    return;
                if (view is NavigationView drawer)
                    found.Add((view, drawer.Menu));
                else if (view is BottomNavigationView bar)
                    found.Add((view, bar.Menu));
                if (view is ViewGroup group)
                    foreach (var child in group.Children.ToList())
                        Walk(child);
            }
            foreach (var root in Device.ScreenRoots)
                Walk(root);
            return found;
        }

        #endregion

        #region Acting

        static string Type(string rest)
        {
            string id = FirstWord(Need(rest, "type <id> <text>"), out string text);
            // The search box of an options menu item (its action view) takes the query.
            var search = Device.Run(() => (Device.CurrentActivity?.OptionsMenu as Android.Views.Menu)?.FindItem(LayoutInflater.IdOfName(id))?.ActionView as SearchView);
            if (search != null)
            {
                Device.Run(() => search.SetQuery(text, false));
                return "  " + id + ": \"" + OneLine(text) + "\"";
            }
            var view = Find(id);
            if (!(view is TextView))
                throw new CommandException(id + " is no text field");
            string result = Device.Type(id, text);
            return "  " + id + ": \"" + OneLine(result) + "\"";
        }

        static string Click(string rest)
        {
            string id = Need(rest, "click <id>");
            if (id.StartsWith("android:home") || id == "home" || id == "up")
                return Menu("home");
            Find(id);
            if (!Device.Tap(id))
                throw new CommandException(id + " is not shown");
            return "";
        }

        static string Check(string rest)
        {
            string id = Need(rest, "check <id>");
            if (!(Find(id) is CompoundButton button))
                throw new CommandException(id + " is no check box, switch or radio button");
            if (!Device.Check(id))
                throw new CommandException(id + " is not shown");
            return "  " + id + ": " + (Device.Run(() => button.Checked) ? "[x]" : "[ ]");
        }

        static string Item(string rest)
        {
            var words = Need(rest, "item <listId> <row> [<childId>]").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || words.Length > 3 || !int.TryParse(words[1], out int row))
                throw new CommandException("usage: item <listId> <row> [<childId>]");
            Find(words[0]);
            if (words.Length == 3 && LayoutInflater.IdOfName(words[2]) == 0)
                throw new CommandException("no id " + words[2]);
            if (!Device.TapRow(words[0], row, words.Length == 3 ? words[2] : null))
                throw new CommandException("no row " + row + (words.Length == 3 ? " with " + words[2] : "") + " shown in " + words[0]);
            return "";
        }

        static string Swipe(string rest)
        {
            var words = Need(rest, "swipe <listId> <row> left|right").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 3 || !int.TryParse(words[1], out int row) || (words[2] != "left" && words[2] != "right"))
                throw new CommandException("usage: swipe <listId> <row> left|right");
            if (!(Find(words[0]) is RecyclerView list))
                throw new CommandException(words[0] + " is no list that swipes");
            int direction = words[2] == "left" ? ItemTouchHelper.Left : ItemTouchHelper.Right;
            bool done = Device.Run(() =>
            {
                if (list.HolderAt(row) == null)
                    throw new CommandException("no row " + row + " in " + words[0]);
                return list.SwipeRow(row, direction);
            });
            Device.WaitIdle();
            if (!done)
                throw new CommandException(words[0] + " does not swipe " + words[2]);
            return "";
        }

        static string Pull(string rest)
        {
            string id = Need(rest, "pull <id>");
            if (!(Find(id) is Android.Support.V4.Widget.SwipeRefreshLayout layout))
                throw new CommandException(id + " does not pull to refresh");
            layout.PullToRefresh();
            return "";
        }

        static string Link(string rest)
        {
            string id = FirstWord(Need(rest, "link <webViewId> <text>"), out string wanted);
            if (!(Find(id) is Android.Webkit.WebView web))
                throw new CommandException(id + " is no web view");
            string url = Device.Run(() => web.Links.FirstOrDefault(l => l.Contains(wanted, StringComparison.OrdinalIgnoreCase)))
                ?? throw new CommandException("no link with " + wanted + " on the page");
            Device.Run(() => web.FollowLink(url));
            return "  link: " + url;
        }

        static string Scroll(string rest)
        {
            var words = Need(rest, "scroll <listId> <rows>|end").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int rows = 0;
            if (words.Length != 2 || (words[1] != "end" && !int.TryParse(words[1], out rows)))
                throw new CommandException("usage: scroll <listId> <rows>|end");
            if (!(Find(words[0]) is RecyclerView list))
                throw new CommandException(words[0] + " is no list that scrolls");
            Device.Run(() =>
            {
                if (words[1] == "end")
                    list.ScrollToEnd();
                else
                    list.ScrollRows(rows);
            });
            return "";
        }

        static string Menu(string rest)
        {
            string id = Need(rest, "menu <itemId>");
            if (id == "up" || id == "android:home")
                id = "home";
            if (Device.CurrentActivity == null)
                throw new CommandException("no activity on the screen");
            int itemId = LayoutInflater.IdOfName(id);
            if (id != "home" && itemId == 0)
                throw new CommandException("no id " + id);
            if (Device.Menu(id))
                return "";
            // Not in the options menu: an item of a drawer panel or a bottom bar on the screen.
            bool tapped = Device.Run(() =>
            {
                foreach (var (_, menu) in NavigationMenus())
                    if (menu.FindItem(itemId) is IMenuItem item && item.IsVisible && item.IsEnabled)
                        return Android.Views.Menu.Tap(item);
                return false;
            });
            Device.WaitIdle();
            if (!tapped)
                throw new CommandException("no menu item " + id + " shown");
            return "";
        }

        /// <summary>Presses a button by its text: in the dialogs on the screen (the top one first), else the snackbar's
        /// action, else a button of the activity's screen.</summary>
        static string DialogButton(string rest)
        {
            string wanted = Need(rest, "dialog <button text>").Trim('"');
            var roots = Device.CurrentActivity == null ? new List<View>() : Device.Run(() => Device.ScreenRoots);
            // Dialog windows first, top down; the activity's own window last.
            for (int i = roots.Count - 1; i >= 1; i--)
                if (PressByText(roots[i], wanted))
                    return "";
            var snackbar = Snackbar.Showing;
            if (snackbar?.ActionText != null && Same(snackbar.ActionText, wanted))
            {
                snackbar.PerformAction();
                Device.WaitIdle();
                return "";
            }
            if (roots.Count > 0 && PressByText(roots[0], wanted))
                return "";
            throw new CommandException("no button \"" + wanted + "\" on the screen");
        }

        /// <summary>Taps the shown view whose text is the given one: a row of a list through the list, else the view or the
        /// nearest parent that takes clicks.</summary>
        static bool PressByText(View root, string wanted)
        {
            var target = Device.Run(() => FindByText(root, wanted));
            if (target == null)
                return false;
            bool done = Device.Run(() =>
            {
                View child = target;
                for (var parent = target.Parent as View; parent != null; child = parent, parent = parent.Parent as View)
                {
                    if (parent is ListView list && list.ItemRows.Contains(child))
                        return list.TapRow(list.ItemRows.ToList().IndexOf(child));
                }
                for (View view = target; view != null; view = view.Parent as View)
                    if (view.HasOnClickListeners || view.Clickable)
                        return view.Tap();
                return target.Tap();
            });
            Device.WaitIdle();
            return done;
        }

        static View FindByText(View view, string wanted)
        {
            if (view.Visibility != ViewStates.Visible)
                return null;
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList())
                {
                    var found = FindByText(child, wanted);
                    if (found != null)
                        return found;
                }
            if (view is TextView label && !(view is EditText) && Same(label.Text, wanted))
                return view;
            return null;
        }

        /// <summary>The view shown with an id name; a command error when the name is no id or nothing shows it.</summary>
        static View Find(string idName)
        {
            if (LayoutInflater.IdOfName(idName) == 0)
                throw new CommandException("no id " + idName);
            return Device.FindView(idName) ?? throw new CommandException("no view " + idName + " on the screen");
        }

        #endregion
    }
}
