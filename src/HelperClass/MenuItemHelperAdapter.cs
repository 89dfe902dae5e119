/*
 * Fills a list view with one row per MenuItem, using the subsnavigationlistonly layout. Rows are
 * recycled: a new view gets a MenuHolder stored in its Tag, and a reused view reads its MenuHolder
 * back. GetView then loads the icon by the drawable name in ImageDrawable through
 * App.GetDrawableResource, tints it smartblue when ColorId is true, and sets the main and sub
 * text.
 */
using Android.App;
using Android.Widget;
using System.Collections.Generic;
using Android.Support.V4.Content;
using Android.Graphics;
using Java.Lang;
using Android.Support.V4.Widget;
using Android.Content.Res;
using Android.Views;

namespace Smart_SMS.HelperClass
{
    public class MenuItemHelperAdapter : BaseAdapter<MenuItem>
    {
        private Activity CurrentContext;
        private List<MenuItem> MenuItemList;
        public MenuItemHelperAdapter(Activity Act, List<MenuItem> ListMenu)
        {
            CurrentContext = Act;
            MenuItemList = ListMenu;
        }
        public override MenuItem this[int position] => MenuItemList[position];

        public override int Count => MenuItemList.Count;

        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Defers to the base class; typed access to items goes through the indexer.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return base.GetItem(position);
        }
        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var item = MenuItemList[position];

            MenuHolder holder;

            // A new view is inflated only when there is no recycled view to reuse; it is inflated
            // with no parent.
            if (convertView == null)
            {
                convertView = CurrentContext.LayoutInflater.Inflate(Resource.Layout.subsnavigationlistonly, null);
                holder = new MenuHolder
                {
                    IconImage = convertView.FindViewById<ImageView>(Resource.Id.face),
                    MainMenu = convertView.FindViewById<TextView>(Resource.Id.mainmenu),
                    SubMenu = convertView.FindViewById<TextView>(Resource.Id.submenu)
                };
                // The holder is stored on the view, so a later reuse of that view skips the
                // FindViewById lookups.
                convertView.Tag = holder;
            }
            else
            {
                holder = (MenuHolder)convertView.Tag;
            }

            holder.IconImage.SetImageDrawable(App.GetDrawableResource(CurrentContext,item.ImageDrawable));
            // The tint is applied only for items with ColorId set; other items leave the tint as
            // it is.
            if (item.ColorId)
            {
                var i = ContextCompat.GetColor(CurrentContext, Resource.Color.smartblue);
                ImageViewCompat.SetImageTintList(holder.IconImage, ColorStateList.ValueOf(new Color(i)));
            }
            holder.MainMenu.Text = item.MainMenu;
            holder.SubMenu.Text = item.SubMenu;
            return convertView;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        public class MenuHolder : Java.Lang.Object
        {
            public ImageView IconImage { get; set; }
            public TextView MainMenu { get; set; }
            public TextView SubMenu { get; set; }
        }

    }

}
