/*
 * Feeds a RecyclerView with one header row followed by one row per AppHubItem. Position 0 is the
 * header (view type 0), and every later position maps to list index position minus one. Binding an
 * item row fills its text views, labels the action as OPEN or DOWNLOAD depending on whether the
 * package has a launch intent, and tags the Open and Share views with the list index. The adapter
 * is also the click listener for those views. It reads the tag back to launch the app, fall back
 * to a market link, or send a plain-text share intent.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Smart_SMS.AppHub
{
    public class AppHubRecyclerViewAdapter : RecyclerView.Adapter, View.IOnClickListener
    {
        /// <summary>
        /// Activity used for PackageManager lookups and for starting activities from clicks.
        /// </summary>
        Activity CurrentContext;
        /// <summary>
        /// Held by reference, not copied; ApplicationHub passes its App.AppHubData list straight
        /// in.
        /// </summary>
        List<AppHubItem> ListAppItem;

        public AppHubRecyclerViewAdapter(Activity CurrentContext, List<AppHubItem> ListAppItem)
        {
            this.CurrentContext = CurrentContext;
            this.ListAppItem = ListAppItem;
        }

        /// <summary>
        /// The extra row is the header, so three items give four rows and an empty list still shows
        /// the header alone.
        /// </summary>
        public override int ItemCount => ListAppItem.Count + 1;

        /// <summary>
        /// OnCreateViewHolder and OnBindViewHolder both branch on these two values, so they must
        /// stay in step with this mapping.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position == 0 ? 0 : 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int viewType = GetItemViewType(position);
            switch (viewType)
            {
                case 1:
                    // Shifts past the header: position 1 binds ListAppItem[0] and position 3 binds
                    // ListAppItem[2]. The zero branch is never taken here, because view type 1
                    // excludes position 0.
                    position = position != 0 ? position - 1 : 0;
                    AppHubItem item = ListAppItem[position];

                    // The cast holds because OnCreateViewHolder builds an AppHubItemHolder for
                    // view type 1.
                    var itemHolder = holder as AppHubItemHolder;

                    itemHolder.AppId.Text = item.Store.AppId;
                    itemHolder.AppUsesId.Text = item.Store.AppUse;                    
                    itemHolder.AmountToPaid.Text = item.Store.AppPrice;
                    itemHolder.AppLastUpdate.Text = item.Store.LastUpdate;

                    //Check Image Either Download Or Open
                    ChangeImageInCaseItIsEitherDownloadOrOpen(IsAppInstalled(item.Store.AppPackageName), itemHolder.DownloadOrOpen);

                    TextView OpenTextview = itemHolder.DownloadOrOpen;
                    // The tag holds the already shifted list index, not the adapter position, so
                    // OnClick can index ListAppItem directly. The tag key is the view's own id,
                    // which OnClick later reads back as v.Id.
                    OpenTextview.SetTag(Resource.Id.txtOpen, position);

                    TextView ShareTextview = itemHolder.Share;
                    ShareTextview.SetTag(Resource.Id.txtShare, position);

                    // Listeners are set again on every bind because holders are recycled. This one
                    // adapter instance handles clicks for all rows.
                    OpenTextview.SetOnClickListener(this);
                    ShareTextview.SetOnClickListener(this);

                    break;

                // The header row has nothing to bind and shows its layout as inflated.
                default:
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch(viewType)
            {
                case 1:                    
                    View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.apphubitem, parent, false);
                    AppHubItemHolder itemHolder = new AppHubRecyclerViewAdapter.AppHubItemHolder(itemView);

                    return itemHolder;

                default:
                    // Any view type other than 1, which in practice means 0, gets the header
                    // layout.
                    View ViewHeaderDefault = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.apphubheader, parent, false);
                    return new AppHubHeaderHolder(ViewHeaderDefault);
            }
        }
        
        /// <summary>
        /// Launches the package when it has a launch intent. Otherwise it opens a market: details
        /// URI built from the package name.
        /// </summary>
        void OpenApplication(string packageName)
        {
            PackageManager pm = CurrentContext.PackageManager;
            Intent intent = pm.GetLaunchIntentForPackage(packageName);
            if (intent == null)
                intent = new Intent(Android.Content.Intent.ActionView, Uri.Parse("market://details?id=" + packageName));

            CurrentContext.StartActivity(intent);
        }

        /// <summary>
        /// A package counts as installed only when it has a launch intent, so an installed package
        /// with no launcher activity reads as not installed.
        /// </summary>
        bool IsAppInstalled(string packageName)
        {
            PackageManager pm = CurrentContext.PackageManager;
            Intent intent = pm.GetLaunchIntentForPackage(packageName);
            if (intent == null)
                return false;
            else
                return true;
        }        

        /// <summary>
        /// Dispatches on the clicked view's id. These ids are the same ones used as tag keys in
        /// OnBindViewHolder.
        /// </summary>
        public void OnClick(View v)
        {
            switch(v.Id)
            {
                case Resource.Id.txtOpen:
                    // Because the tag key equals the view id, GetTag(v.Id) returns the list index
                    // stored during binding.
                    int PositionDownloadOrOpen = (int)v.GetTag(v.Id);
                    OpenApplication(ListAppItem[PositionDownloadOrOpen].Store.AppPackageName);
                    break;

                case Resource.Id.txtShare:
                    int PositionShare = (int)v.GetTag(v.Id);

                    Intent ShareIntent = new Intent();
                    ShareIntent.SetAction(Intent.ActionSend);
                    // The shared text names the app by its AppId and links to its Play Store page
                    // by package name.
                    ShareIntent.PutExtra(Intent.ExtraText, "Hi, Check out " + ListAppItem[PositionShare].Store.AppId + " App from Example Apps. Download https://play.google.com/store/apps/details?id=" + ListAppItem[PositionShare].Store.AppPackageName);
                    ShareIntent.SetType("text/plain");
                    CurrentContext.StartActivity(ShareIntent);
                    break;
            }
        }

        /// <summary>
        /// Sets only the left compound drawable; the zero arguments clear the top, right and bottom
        /// drawables. Not installed shows sidedot with DOWNLOAD, and installed shows opencircle
        /// with OPEN.
        /// </summary>
        private void ChangeImageInCaseItIsEitherDownloadOrOpen(bool IsAppInstalled, TextView Text)
        {
            if (IsAppInstalled == false)
            {
                Text.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.sidedot, 0, 0, 0);
                Text.Text = "DOWNLOAD";
            }
            else
            {
                Text.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.opencircle, 0, 0, 0);
                Text.Text = "OPEN";
            }
        }
        
        /// <summary>
        /// Caches the six text views of the apphubitem layout, so binding does not repeat
        /// FindViewById on each call.
        /// </summary>
        public class AppHubItemHolder : RecyclerView.ViewHolder
        {
            public TextView AppId { get; set; }
            public TextView AppUsesId { get; set; }
            public TextView AmountToPaid { get; set; }
            public TextView AppLastUpdate { get; set; }
            public TextView DownloadOrOpen { get; set; }
            public TextView Share { get; set; }

            public AppHubItemHolder(View convertView) : base(convertView)
            {
                AppId = convertView.FindViewById<TextView>(Resource.Id.txtAppUsesId);
                AppUsesId = convertView.FindViewById<TextView>(Resource.Id.txtAppUsesPosition);
                AmountToPaid = convertView.FindViewById<TextView>(Resource.Id.txtAmountToPaid);
                AppLastUpdate = convertView.FindViewById<TextView>(Resource.Id.txtAppLastUpDate);
                DownloadOrOpen = convertView.FindViewById<TextView>(Resource.Id.txtOpen);
                Share = convertView.FindViewById<TextView>(Resource.Id.txtShare);
            }
        }

        /// <summary>
        /// Caches the header layout's image, title and description views.
        /// </summary>
        public class AppHubHeaderHolder: RecyclerView.ViewHolder
        {
            public ImageView AppHubImage { get; set; }
            public TextView AppHubTitle { get; set; }
            public TextView AppHubDesc { get; set; }

            public AppHubHeaderHolder(View convertView) : base(convertView)
            {
                AppHubImage = convertView.FindViewById<ImageView>(Resource.Id.imageViewAPPHUB);
                AppHubTitle = convertView.FindViewById<TextView>(Resource.Id.txtAppHubTitle);
                AppHubDesc = convertView.FindViewById<TextView>(Resource.Id.txtAppHubDescrip);
            }
        }
    }
}
