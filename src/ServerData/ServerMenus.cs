/*
 * Shows the menu for editing the user's web profile and sends each choice to its screen. OnCreate
 * builds the list from App.ServerMenuItemList and attaches it below a header view. It then fetches
 * the current profile texts with GetOnlineData or, when no ServerId setting is stored, sends the
 * user to Profile and closes. The fetched tag texts are kept in fields and handed to UpdateData
 * through App.EditServerData when an editing item is tapped.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Smart_SMS.HelperClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Smart_SMS.ServerData
{
    [Activity(Label = "Customise Weblink")]
    public class ServerMenus : Android.Support.V7.App.AppCompatActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Sorted menu entries in the same order as the adapter shows them; OnItemClick indexes
        /// into this list.
        /// </summary>
        List<MenuItem> ListM;
        string UserId, TagHeading, TagSubHeading, TagLine, TagPhoto;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MenuTemplate);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            ListView LvContent = FindViewById<ListView>(Resource.Id.listView);
            View HeaderView = LayoutInflater.Inflate(Resource.Layout.ListInfoViews, null);

            // The getter sets ListM to an unsorted list as a side effect. This assignment replaces
            // it with the sorted copy, so the adapter and OnItemClick see the same order.
            ListM = GetMenuList;
            LvContent.Adapter = new MenuItemHelperAdapter(this, ListM);
            // The header takes list position 0, which is why OnItemClick subtracts one.
            LvContent.AddHeaderView(HeaderView);
            LvContent.OnItemClickListener = this;
            UserId = App.GetSettings("ServerId");

            if (!string.IsNullOrEmpty(UserId))
                GetOnlineData();
            else
            {
                Toast.MakeText(this, "Update Your Weblink Profile Once.", ToastLength.Short).Show();
                StartActivity(typeof(Profile));
                Finish();
            }
        }

        List<MenuItem> GetMenuList
        {
            get
            {
                ListM = new List<MenuItem>();
                // Entries are split on NoStringsAttach.Pipe, and each one into four parts on
                // NoStringsAttach.Dash: id, main text, sub text and drawable name. Empty entries
                // are skipped; a non-numeric id or fewer than four parts throws.
                string[] MenuId = App.ServerMenuItemList.Split(NoStringsAttach.Pipe);
                foreach (var item in MenuId)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;

                    MenuItem Data = new MenuItem()
                    {
                        MenuId = Convert.ToInt32(item.Split(NoStringsAttach.Dash)[0]),
                        MainMenu = item.Split(NoStringsAttach.Dash)[1],
                        SubMenu = item.Split(NoStringsAttach.Dash)[2],
                        ImageDrawable = item.Split(NoStringsAttach.Dash)[3],
                        ColorId = false
                    };
                    ListM.Add(Data);
                }
                // Sorted by MenuId, so entries with ids 3, 1, 2 come back as 1, 2, 3.
                return ListM.OrderBy(x => x.MenuId).ToList();
            }
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            if (position > ListM.Count)
                return;

            if (position == 0)
                return;

            // Positions 1 to Count map to ListM[position - 1], so position 1 selects the entry
            // with the lowest MenuId.
            MenuItem Menu = ListM[position - 1];
            switch (Menu.MenuId)
            {
                case 1:
                    StartActivity(typeof(ImageFeed.ShareInsuranceImages));
                    break;
                case 2:
                    // An existing App.EditServerData with the same short code is kept, so text
                    // saved earlier in UpdateData is shown again instead of the fetched value; any
                    // other code replaces it. If GetOnlineData has not finished yet, TagLine is
                    // still null here.
                    if (App.EditServerData == null || App.EditServerData?.ShortCode != "SL")
                    {
                        App.EditServerData = new App.UpdateContent
                        {
                            Title = "Slogan",
                            Text = TagLine,
                            ShortCode = "SL",
                            UserId = UserId
                        };
                    }
                    StartActivity(typeof(UpdateData));
                    break;
                case 3:
                    if (App.EditServerData == null || App.EditServerData?.ShortCode != "TH")
                    {
                        App.EditServerData = new App.UpdateContent
                        {
                            Title = "Tag Header",
                            Text = TagHeading,
                            ShortCode = "TH",
                            UserId = UserId
                        };
                    }
                    StartActivity(typeof(UpdateData));
                    break;
                case 4:
                    if (App.EditServerData == null || App.EditServerData?.ShortCode != "TSH")
                    {
                        App.EditServerData = new App.UpdateContent
                        {
                            Title = "Tag Sub-Header",
                            Text = TagSubHeading,
                            ShortCode = "TSH",
                            UserId = UserId
                        };
                    }
                    StartActivity(typeof(UpdateData));
                    break;
                case 5:
                    if (App.EditServerData == null || App.EditServerData?.ShortCode != "TL")
                    {
                        App.EditServerData = new App.UpdateContent
                        {
                            Title = "Tag Logo",
                            Text = TagPhoto,
                            ShortCode = "TL",
                            UserId = UserId
                        };
                    }
                    StartActivity(typeof(UpdateData));
                    break;
                case 6:
                    StartActivity(typeof(DigitalCard));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// As async void, this method is not awaited by OnCreate, so the tag fields stay null until
        /// the download completes. Any failure in the download or the parsing is shown as a toast
        /// with the exception message.
        /// </summary>
        public async void GetOnlineData()
        {
            try
            {
                using (WebClient Web = new WebClient())
                {
                    if (!string.IsNullOrEmpty(UserId))
                    {
                        string Data = await Web.DownloadStringTaskAsync("http://profiles.example/profile/getcontent.php/?id=" + UserId);
                        // Uses default serializer settings rather than Converter.Settings; the
                        // attribute converters on Id and ImageStatus still apply.
                        ServerDataClass Server = JsonConvert.DeserializeObject<ServerDataClass>(Data);
                        TagHeading = Server.TagHeading;
                        TagSubHeading = Server.TagSubHeading;
                        TagLine = Server.TagLine;
                        TagPhoto = Server.TagPhoto;
                    }
                }
            }
            catch (Exception Ex)
            {
                Toast.MakeText(this, Ex.Message, ToastLength.Short).Show();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
                Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
