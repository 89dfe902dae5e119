// Stand-in for Mono.Android's Android.Views menus: IMenu, IMenuItem, ISubMenu and the MenuInflater that fills a menu
// from the app's Resources/menu/<name>.xml (item ids through the generated Resource, titles, action views).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8,
    }

    public partial interface IMenu
    {
        IMenuItem Add(int titleRes);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        ISubMenu AddSubMenu(string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        bool HasVisibleItems { get; }
        void Clear();
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
        void SetGroupCheckable(int group, bool checkable, bool exclusive);
        bool PerformIdentifierAction(int id, [Android.Runtime.GeneratedEnum] MenuPerformFlags flags);
    }

    public enum MenuPerformFlags
    {
        None = 0,
        PerformNoClose = 1,
    }

    public partial interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
        ISubMenu SetHeaderTitle(string title);
    }

    public partial interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        bool IsEnabled { get; }
        IMenuItem SetEnabled(bool enabled);
        bool IsCheckable { get; }
        IMenuItem SetCheckable(bool checkable);
        bool IsChecked { get; }
        IMenuItem SetChecked(bool @checked);
        Drawable Icon { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        View ActionView { get; }
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        void SetShowAsAction([Android.Runtime.GeneratedEnum] ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags([Android.Runtime.GeneratedEnum] ShowAsAction actionEnum);
        Intent Intent { get; }
        IMenuItem SetIntent(Intent intent);
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public partial interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    /// <summary>A menu (options menu, navigation or bottom-bar menu): its items in order.</summary>
    public partial class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();

        public Menu(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>What the menu's owner does with a selected item (the activity's OnOptionsItemSelected, a navigation listener).</summary>
        public Func<IMenuItem, bool> Callback { get; set; }

        /// <summary>Tells the owner the items changed (a navigation or bottom bar redraws).</summary>
        public event Action Changed;

        internal void OnChanged() => Changed?.Invoke();

        /// <summary>The items in order.</summary>
        public IReadOnlyList<IMenuItem> Items => items;

        /// <summary>A tap on an item of this menu (see the item's Invoke); false when it is hidden or disabled.</summary>
        public static bool Tap(IMenuItem item) => item is MenuItem menuItem && menuItem.Invoke();

        public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(Java.Lang.ICharSequence title) => Add(0, 0, 0, title?.ToString());

        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, Context.Resources.GetString(titleRes));

        public IMenuItem Add(int groupId, int itemId, int order, string title) => AddItem(groupId, itemId, order, title);

        internal MenuItem AddItem(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            int index = items.Count;
            while (index > 0 && items[index - 1].Order > order)
                index--;
            items.Insert(index, item);
            OnChanged();
            return item;
        }

        public ISubMenu AddSubMenu(string title)
        {
            var item = AddItem(0, 0, 0, title);
            item.subMenu = new SubMenu(Context, item);
            return item.subMenu;
        }

        /// <summary>The item with the id, looked for in sub-menus too.</summary>
        public IMenuItem FindItem(int id)
        {
            foreach (var item in items)
            {
                if (item.ItemId == id)
                    return item;
                if (item.subMenu != null)
                {
                    var found = item.subMenu.FindItem(id);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public IMenuItem GetItem(int index) => items[index];

        public int Size() => items.Count;

        public bool HasVisibleItems => items.Exists(i => i.IsVisible);

        public void Clear()
        {
            items.Clear();
            OnChanged();
        }

        public void RemoveItem(int id)
        {
            items.RemoveAll(i => i.ItemId == id);
            OnChanged();
        }

        public void RemoveGroup(int groupId)
        {
            items.RemoveAll(i => i.GroupId == groupId);
            OnChanged();
        }

        public void SetGroupVisible(int group, bool visible)
        {
            foreach (var item in items)
                if (item.GroupId == group)
                    item.SetVisible(visible);
        }

        public void SetGroupEnabled(int group, bool enabled)
        {
            foreach (var item in items)
                if (item.GroupId == group)
                    item.SetEnabled(enabled);
        }

        public void SetGroupCheckable(int group, bool checkable, bool exclusive)
        {
            foreach (var item in items)
                if (item.GroupId == group)
                {
                    item.SetCheckable(checkable);
                    item.Exclusive = exclusive;
                }
        }

        /// <summary>Selects the item with the id as a tap on it does; false when there is no such item shown.</summary>
        public bool PerformIdentifierAction(int id, [Android.Runtime.GeneratedEnum] MenuPerformFlags flags)
        {
            var item = FindItem(id) as MenuItem;
            return item != null && item.Invoke();
        }

        internal bool Dispatch(IMenuItem item)
        {
            if (Callback != null)
                return Callback(item);
            return ((item as MenuItem)?.Menu as SubMenu)?.ParentMenu?.Dispatch(item) ?? false;
        }
    }

    public partial class SubMenu : Menu, ISubMenu
    {
        internal SubMenu(Context context, MenuItem item) : base(context)
        {
            Item = item;
            Callback = i => item.Menu.Dispatch(i);
        }

        public IMenuItem Item { get; }

        internal Menu ParentMenu => ((MenuItem)Item).Menu;

        public string HeaderTitle { get; private set; }

        public ISubMenu SetHeaderTitle(string title)
        {
            HeaderTitle = title;
            return this;
        }
    }

    /// <summary>An item of a menu (internal: Android.Views has no such public class, and the app has a MenuItem of its own).</summary>
    internal partial class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal SubMenu subMenu;
        IMenuItemOnMenuItemClickListener clickListener;
        string title;
        bool visible = true, enabled = true, checkable, isChecked;

        internal MenuItem(Menu menu, int groupId, int itemId, int order, string title)
        {
            Menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            this.title = title;
        }

        public Menu Menu { get; }

        public int ItemId { get; internal set; }

        public int GroupId { get; internal set; }

        public int Order { get; }

        internal bool Exclusive;

        public Java.Lang.ICharSequence TitleFormatted => title == null ? null : new Java.Lang.String(title);

        /// <summary>The title as text.</summary>
        public string Title => title;

        public IMenuItem SetTitle(string title)
        {
            this.title = title;
            Menu.OnChanged();
            return this;
        }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

        public IMenuItem SetTitle(int title) => SetTitle(Menu.Context.Resources.GetString(title));

        public bool IsVisible => visible;

        public IMenuItem SetVisible(bool visible)
        {
            this.visible = visible;
            Menu.OnChanged();
            return this;
        }

        public bool IsEnabled => enabled;

        public IMenuItem SetEnabled(bool enabled)
        {
            this.enabled = enabled;
            Menu.OnChanged();
            return this;
        }

        public bool IsCheckable => checkable;

        public IMenuItem SetCheckable(bool checkable)
        {
            this.checkable = checkable;
            return this;
        }

        public bool IsChecked => isChecked;

        /// <summary>Checks the item; in an exclusive group the others are unchecked.</summary>
        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && Exclusive)
                foreach (MenuItem other in Menu.Items)
                    if (other != this && other.GroupId == GroupId)
                        other.isChecked = false;
            isChecked = @checked;
            Menu.OnChanged();
            return this;
        }

        public int IconResource { get; private set; }

        Drawable icon;

        public Drawable Icon => icon ?? (IconResource != 0 ? (icon = Drawable.FromResource(Menu.Context, IconResource)) : null);

        public IMenuItem SetIcon(int iconRes)
        {
            IconResource = iconRes;
            icon = null;
            return this;
        }

        public IMenuItem SetIcon(Drawable icon)
        {
            IconResource = 0;
            this.icon = icon;
            return this;
        }

        public View ActionView { get; private set; }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            Menu.OnChanged();
            return this;
        }

        public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From(Menu.Context).Inflate(resId, null));

        public ShowAsAction ShowAsAction { get; private set; }

        public void SetShowAsAction([Android.Runtime.GeneratedEnum] ShowAsAction actionEnum) => ShowAsAction = actionEnum;

        public IMenuItem SetShowAsActionFlags([Android.Runtime.GeneratedEnum] ShowAsAction actionEnum)
        {
            ShowAsAction = actionEnum;
            return this;
        }

        public Intent Intent { get; private set; }

        public IMenuItem SetIntent(Intent intent)
        {
            Intent = intent;
            return this;
        }

        public bool HasSubMenu => subMenu != null;

        public ISubMenu SubMenu => subMenu;

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
        {
            clickListener = menuItemClickListener;
            return this;
        }

        /// <summary>
        /// A tap on the item, as Android handles it: its click listener, else the menu's owner (OnOptionsItemSelected,
        /// a navigation listener), else its intent is started. False when the item is hidden or disabled.
        /// </summary>
        public bool Invoke()
        {
            if (!visible || !enabled)
                return false;
            if (clickListener != null && clickListener.OnMenuItemClick(this))
                return true;
            if (Menu.Dispatch(this))
                return true;
            if (Intent != null)
            {
                Menu.Context.StartActivity(Intent);
                return true;
            }
            return false;
        }

        public override string ToString() => title;
    }

    /// <summary>Fills a menu from the app's menu XML.</summary>
    public partial class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { Context = context; }

        public Context Context { get; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var described = Android.Content.Res.Resources.Describe(menuRes);
            if (described == null || described.Value.type != "menu")
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + menuRes.ToString("x"));
            string path = Path.Combine(Device.AppFolder, "Resources", "menu", described.Value.name + ".xml");
            if (!File.Exists(path))
                throw new Android.Content.Res.Resources.NotFoundException("File res/menu/" + described.Value.name + ".xml from xml type menu resource ID #0x" + menuRes.ToString("x"));
            Fill(XDocument.Load(path).Root, menu, 0);
        }

        void Fill(XElement element, IMenu menu, int groupId)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "group":
                        int group = IdOf(child);
                        Fill(child, menu, group);
                        string checkableBehavior = Attr(child, "checkableBehavior");
                        if (checkableBehavior == "single" || checkableBehavior == "all")
                            menu.SetGroupCheckable(group, true, checkableBehavior == "single");
                        if (Attr(child, "visible") == "false")
                            menu.SetGroupVisible(group, false);
                        break;
                    case "item":
                        AddItem(child, menu, groupId);
                        break;
                }
            }
        }

        void AddItem(XElement element, IMenu menu, int groupId)
        {
            int order = int.TryParse(Attr(element, "orderInCategory"), out int o) ? o : 0;
            string title = Android.Content.Res.Resources.Resolve(Attr(element, "title"));
            IMenuItem item;
            var subMenuElement = element.Element("menu");
            if (subMenuElement != null && menu is Menu plain)
            {
                var sub = (SubMenu)plain.AddSubMenu(title);
                var subItem = (MenuItem)sub.Item;
                subItem.ItemId = IdOf(element);
                subItem.GroupId = groupId;
                Fill(subMenuElement, sub, 0);
                item = subItem;
            }
            else
                item = menu.Add(groupId, IdOf(element), order, title);
            string icon = Attr(element, "icon");
            if (icon != null)
            {
                int iconId = LayoutInflater.ResolveResource(icon);
                if (iconId != 0)
                    item.SetIcon(iconId);
            }
            if (Attr(element, "visible") == "false")
                item.SetVisible(false);
            if (Attr(element, "enabled") == "false")
                item.SetEnabled(false);
            if (Attr(element, "checkable") == "true")
                item.SetCheckable(true);
            if (Attr(element, "checked") == "true")
                item.SetChecked(true);
            string show = Attr(element, "showAsAction");
            if (show != null)
            {
                var flags = ShowAsAction.Never;
                foreach (var part in show.Split('|'))
                    switch (part.Trim())
                    {
                        case "ifRoom": flags |= ShowAsAction.IfRoom; break;
                        case "always": flags |= ShowAsAction.Always; break;
                        case "withText": flags |= ShowAsAction.WithText; break;
                        case "collapseActionView": flags |= ShowAsAction.CollapseActionView; break;
                    }
                item.SetShowAsAction(flags);
            }
            string actionLayout = Attr(element, "actionLayout");
            if (actionLayout != null)
                item.SetActionView(LayoutInflater.ResolveResource(actionLayout));
            string actionViewClass = Attr(element, "actionViewClass");
            if (actionViewClass != null)
                item.SetActionView(LayoutInflater.From(Context).CreateView(actionViewClass, null));
        }

        /// <summary>An attribute in the android or app namespace (AppCompat menus use app:showAsAction).</summary>
        static string Attr(XElement element, string name)
            => (string)element.Attribute(XName.Get(name, LayoutInflater.AndroidNamespace))
               ?? (string)element.Attribute(XName.Get(name, LayoutInflater.AppNamespace));

        static int IdOf(XElement element)
        {
            string id = Attr(element, "id");
            return id == null ? 0 : LayoutInflater.ResolveId(id);
        }
    }
}
