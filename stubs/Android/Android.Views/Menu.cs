// Stand-in for Mono.Android's Android.Views menus: IMenu, IMenuItem, ISubMenu and the MenuInflater that fills a menu
// from the app's Resources/menu/<name>.xml (item ids through the generated Resource, titles, action views).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public partial interface IMenu
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public partial interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
    }

    public partial interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(string title);
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        bool IsEnabled { get; }
        bool IsCheckable { get; }
        IMenuItem SetCheckable(bool checkable);
        bool IsChecked { get; }
        IMenuItem SetChecked(bool @checked);
        View ActionView { get; }
        IMenuItem SetActionView(View view);
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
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

        /// <summary>A tap on an item of a menu: its owner hears it; false when it is hidden or disabled.</summary>
        public static bool Tap(IMenuItem item) => item is MenuItem menuItem && menuItem.Invoke();

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            int index = items.Count;
            while (index > 0 && items[index - 1].Order > order)
                index--;
            items.Insert(index, item);
            OnChanged();
            return item;
        }

        internal SubMenu AddSubMenu(int groupId, int itemId, string title)
        {
            var item = (MenuItem)Add(groupId, itemId, 0, title);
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
                var found = item.subMenu?.FindItem(id);
                if (found != null)
                    return found;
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

        internal virtual bool Dispatch(IMenuItem item) => Callback != null && Callback(item);
    }

    public partial class SubMenu : Menu, ISubMenu
    {
        internal SubMenu(Context context, MenuItem item) : base(context) { Item = item; }

        public IMenuItem Item { get; }

        /// <summary>An item of a sub-menu goes to the owner of the menu holding it.</summary>
        internal override bool Dispatch(IMenuItem item) => Callback != null ? Callback(item) : ((MenuItem)Item).Menu.Dispatch(item);
    }

    /// <summary>An item of a menu (internal: Android.Views has no such public class, and the app has a MenuItem of its own).</summary>
    internal partial class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal SubMenu subMenu;
        string title;
        bool visible = true, checkable, isChecked;

        internal MenuItem(Menu menu, int groupId, int itemId, int order, string title)
        {
            Menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            this.title = title;
        }

        public Menu Menu { get; }

        public int ItemId { get; }

        public int GroupId { get; }

        public int Order { get; }

        public Java.Lang.ICharSequence TitleFormatted => title == null ? null : new Java.Lang.String(title);

        public IMenuItem SetTitle(string title)
        {
            this.title = title;
            Menu.OnChanged();
            return this;
        }

        public bool IsVisible => visible;

        public IMenuItem SetVisible(bool visible)
        {
            this.visible = visible;
            Menu.OnChanged();
            return this;
        }

        public bool IsEnabled { get; internal set; } = true;

        public bool IsCheckable => checkable;

        public IMenuItem SetCheckable(bool checkable)
        {
            this.checkable = checkable;
            return this;
        }

        public bool IsChecked => isChecked;

        public IMenuItem SetChecked(bool @checked)
        {
            isChecked = @checked;
            Menu.OnChanged();
            return this;
        }

        public View ActionView { get; private set; }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            Menu.OnChanged();
            return this;
        }

        public bool HasSubMenu => subMenu != null;

        public ISubMenu SubMenu => subMenu;

        /// <summary>A tap on the item: the menu's owner hears it (OnOptionsItemSelected, a navigation listener).</summary>
        public bool Invoke() => visible && IsEnabled && Menu.Dispatch(this);

        public override string ToString() => title;
    }

    /// <summary>Fills a menu from the app's menu XML.</summary>
    public partial class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { Context = context; }

        public Context Context { get; }

        public void Inflate(int menuRes, IMenu menu) => Fill(LayoutInflater.LoadXml(menuRes, "menu", out _), menu);

        void Fill(XElement element, IMenu menu)
        {
            foreach (var child in element.Elements())
                if (child.Name.LocalName == "item")
                    AddItem(child, menu);
        }

        void AddItem(XElement element, IMenu menu)
        {
            int order = int.TryParse(Attr(element, "orderInCategory"), out int o) ? o : 0;
            string title = Android.Content.Res.Resources.Resolve(Attr(element, "title"));
            int id = IdOf(element);
            IMenuItem item;
            var subMenuElement = element.Element("menu");
            if (subMenuElement != null && menu is Menu plain)
            {
                var sub = plain.AddSubMenu(0, id, title);
                Fill(subMenuElement, sub);
                item = sub.Item;
            }
            else
                item = menu.Add(0, id, order, title);
            if (Attr(element, "visible") == "false")
                item.SetVisible(false);
            if (Attr(element, "enabled") == "false" && item is MenuItem menuItem)
                menuItem.IsEnabled = false;
            if (Attr(element, "checkable") == "true")
                item.SetCheckable(true);
            if (Attr(element, "checked") == "true")
                item.SetChecked(true);
            string actionViewClass = Attr(element, "actionViewClass");
            if (actionViewClass != null)
                item.SetActionView(LayoutInflater.From(Context).CreateView(actionViewClass, null));
        }

        /// <summary>An attribute in the android or app namespace (AppCompat menus use app:actionViewClass).</summary>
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
