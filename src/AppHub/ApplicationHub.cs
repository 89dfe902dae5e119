/*
 * Activity that shows the app hub list in a pull-to-refresh RecyclerView. On create it reuses
 * App.AppHubData when that already holds items. Otherwise it downloads JSON from the store
 * service, keyed by App.UniqueProductCode. The JSON is deserialized into AppHubItem objects,
 * cached in App.AppHubData, and bound through a new adapter. A refresh reruns the same download,
 * and any failure during loading shows a toast and closes the activity.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using Android.OS;
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Smart_SMS.HelperClass;

namespace Smart_SMS.AppHub
{
    [Activity(Label = "Application Hub")]
    public class ApplicationHub : AppCompatActivity, SwipeRefreshLayout.IOnRefreshListener
    {
        RecyclerView AppHubRecycler;
        List<AppHubItem> ItemList;
        AppHubRecyclerViewAdapter AppHubAdapter;
        
        SwipeRefreshLayout AppHubSwipeRefreshLayout;        

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.applicationhub);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            AppHubRecycler = FindViewById<RecyclerView>(Resource.Id.AppHubRecycler);            
            AppHubSwipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.AppHubSwipeRefreshLayout);
            AppHubSwipeRefreshLayout.SetOnRefreshListener(this);
            AppHubSwipeRefreshLayout.SetColorSchemeResources(Resource.Color.red, Android.Resource.Color.HoloBlueBright,
                                         Android.Resource.Color.HoloGreenLight, Android.Resource.Color.HoloOrangeLight);

            AppHubRecycler.SetLayoutManager(new LinearLayoutManager(this));
            // Adds 8 units of spacing between rows through the project's MarginItemDecoration.
            AppHubRecycler.AddItemDecoration(new MarginItemDecoration(SpaceHight: 8));

            // With a null cache the null-conditional yields null, and null > 0 is false, so a null
            // list falls through to LoadData just like an empty one.
            if (App.AppHubData?.Count > 0)
            {
                ItemList = App.AppHubData;
                AppHubAdapter = new AppHubRecyclerViewAdapter(this, ItemList);
                AppHubRecycler.SetAdapter(AppHubAdapter);
            }
            else
                LoadData();            
        }

        /// <summary>
        /// Being async void, nothing awaits this method, so the catch below is the only place where
        /// download or parse failures are handled.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                WebClient Web = new WebClient();
                string AppData = await Web.DownloadStringTaskAsync(new System.Uri("https://apps.example/ptservices/AppStore/AppStore.php/?AppStoreData=" + App.UniqueProductCode));

                // Replacing the cached list means later openings of this activity skip the
                // download until the process's App state is lost.
                App.AppHubData = JsonConvert.DeserializeObject<List<AppHubItem>>(AppData).ToList();                

                ItemList = App.AppHubData;
                AppHubAdapter = new AppHubRecyclerViewAdapter(this, ItemList);
                AppHubRecycler.SetAdapter(AppHubAdapter);

                // The spinner is stopped only on success; on failure the activity finishes
                // instead.
                if (AppHubSwipeRefreshLayout.Refreshing == true)
                    AppHubSwipeRefreshLayout.Refreshing = false;
            }
            catch
            {
                Toast.MakeText(this, "Internet Connection Needed.", ToastLength.Short).Show();
                // Closes the hub after a failure, including one during pull-to-refresh.
                Finish();
            }
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The action-bar up arrow enabled in OnCreate just closes this activity.
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();

            return base.OnOptionsItemSelected(item);
        }

        public void OnRefresh()
        {
            LoadData();
        }
    }
}
