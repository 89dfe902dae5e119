/*
 * Each time the screen becomes visible, it fetches the profile record for the stored server id and
 * builds up to eight image URLs from it. It binds them to the list and previews one. Tapping a row
 * makes that image the selection. The edit button passes the selection to EditImage through
 * App.ImageFeed. The share button downloads the image through Glide and offers it in a share
 * chooser with a FileProvider URI. SelectedImage survives each reload, so the same image number
 * stays picked after an edit.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Newtonsoft.Json;
using Smart_SMS.Activities;
using Smart_SMS.ServerData;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using File = Java.IO.File;

namespace Smart_SMS.ImageFeed
{
    /// <summary>
    /// Lists the weblink profile's images (image_one to image_eight of getcontent.php). The picked image can be
    /// replaced through EditImage or shared.
    /// </summary>
    [Activity(Label = "Update Images")]
    public class ShareInsuranceImages : AppCompatActivity, AdapterView.IOnItemClickListener, View.IOnClickListener
    {
        /// <summary>
        /// The file names returned by the server are appended to this folder URL to form each image
        /// URL.
        /// </summary>
        const string ImageFolderUrl = "http://profiles.example/profile/insurance/";

        ListView ImageFeedList;
        ImageView ImageFeedPreview;
        LinearLayout ImageFeedActions;
        ProgressBar ImageFeedProgress;
        List<ImageFeedParam> ImageList;
        ImageFeedParam SelectedImage;
        /// <summary>
        /// Read once in OnCreate, so a changed server id takes effect only when the activity is
        /// created again.
        /// </summary>
        string UserId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ShareInsuranceImages);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            ImageFeedList = FindViewById<ListView>(Resource.Id.ImageFeedList);
            ImageFeedPreview = FindViewById<ImageView>(Resource.Id.ImageFeedPreview);
            ImageFeedActions = FindViewById<LinearLayout>(Resource.Id.ImageFeedActions);
            ImageFeedProgress = FindViewById<ProgressBar>(Resource.Id.ImageFeedProgress);
            FindViewById<Button>(Resource.Id.EditImageFeed).SetOnClickListener(this);
            FindViewById<Button>(Resource.Id.ShareImageFeed).SetOnClickListener(this);
            ImageFeedList.OnItemClickListener = this;
            ImageList = new List<ImageFeedParam>();
            UserId = App.GetSettings("ServerId");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Read again on every return, so an image replaced in EditImage shows its new file.
            GetOnlineData();
        }

        /// <summary>
        /// Runs as async void, so every failure is caught inside and shown as a toast. A null or
        /// malformed record also ends there.
        /// </summary>
        public async void GetOnlineData()
        {
            ImageFeedProgress.Visibility = ViewStates.Visible;
            try
            {
                using (WebClient Web = new WebClient())
                {
                    string Data = await Web.DownloadStringTaskAsync("http://profiles.example/profile/getcontent.php/?id=" + UserId);
                    ServerDataClass Server = JsonConvert.DeserializeObject<ServerDataClass>(Data);
                    // The fixed order means index i is image number i+1.
                    string[] Images = { Server.ImageOne, Server.ImageTwo, Server.ImageThree, Server.ImageFour, Server.ImageFive, Server.ImageSix, Server.ImageSeven, Server.ImageEight };

                    ImageList = new List<ImageFeedParam>();
                    for (int i = 0; i < Images.Length; i++)
                    {
                        // Empty slots are skipped but keep their numbers. If only ImageOne and
                        // ImageThree are set, ImgIds are 1 and 3.
                        if (string.IsNullOrEmpty(Images[i]))
                            continue;
                        // The server numbers its images from 1 (image_one).
                        ImageList.Add(new ImageFeedParam { ImageUrl = ImageFolderUrl + Images[i], ImgId = i + 1 });
                    }
                    ImageFeedList.Adapter = new ImageFeedAdapter(this, ImageList);

                    if (ImageList.Count > 0)
                    {
                        // Reselects the image with the same ImgId after returning from EditImage.
                        // On the first load, or when that image has gone, FindIndex gives -1 and
                        // the first image is picked.
                        int Index = SelectedImage == null ? 0 : ImageList.FindIndex(x => x.ImgId == SelectedImage.ImgId);
                        SelectImage(ImageList[Index < 0 ? 0 : Index]);
                    }
                    else
                        Toast.MakeText(this, "No Images Found.", ToastLength.Short).Show();
                }
            }
            catch (Exception Ex)
            {
                Toast.MakeText(this, Ex.Message, ToastLength.Short).Show();
            }
            ImageFeedProgress.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The edit and share buttons stay hidden until some image has been selected.
        /// </summary>
        void SelectImage(ImageFeedParam Image)
        {
            SelectedImage = Image;
            Glide.With(this).Load(Image.ImageUrl).Into(ImageFeedPreview);
            ImageFeedActions.Visibility = ViewStates.Visible;
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // A new adapter wraps the current ImageList on each load, so list positions and
            // indexes match.
            SelectImage(ImageList[position]);
        }

        public void OnClick(View v)
        {
            // Before any selection, both buttons do nothing.
            if (SelectedImage == null)
                return;

            switch (v.Id)
            {
                case Resource.Id.EditImageFeed:
                    // The selection reaches EditImage through this shared static, not through the
                    // intent.
                    App.ImageFeed = SelectedImage;
                    StartActivity(typeof(EditImage));
                    break;
                case Resource.Id.ShareImageFeed:
                    ShareImage(SelectedImage.ImageUrl);
                    break;
            }
        }

        /// <summary>
        /// Downloads the image off the UI thread, then opens a share chooser with it.
        /// </summary>
        async void ShareImage(string Url)
        {
            ImageFeedProgress.Visibility = ViewStates.Visible;
            try
            {
                // Get() blocks until Glide has the file, so it runs on a worker thread. The file
                // Glide returns is cast to Java.IO.File.
                File ImageFile = await Task.Run(() => (File)Glide.With(this).DownloadOnly().Load(Url).Submit(500, 500).Get());
                // When the file does not exist, no chooser opens and no message is shown.
                if (ImageFile.Exists())
                {
                    Intent ShareIntent = new Intent();
                    ShareIntent.SetAction(Intent.ActionSend);
                    ShareIntent.SetType("image/jpeg");
                    // The content URI from FilesProvider, together with the read grant, lets the
                    // receiving app open the file. The MIME type is always image/jpeg.
                    ShareIntent.PutExtra(Intent.ExtraStream, evroren.smartsms.FilesProvider.GetPhotoUri(this, ImageFile));
                    ShareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    StartActivity(Intent.CreateChooser(ShareIntent, "Share with"));
                }
            }
            catch (Exception Ex)
            {
                Toast.MakeText(this, "Image Can Not Be Loaded. Check Internet Connection.", ToastLength.Short).Show();
                App.LogError(Ex);
            }
            ImageFeedProgress.Visibility = ViewStates.Gone;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The Home arrow simply closes this screen.
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// One row per image, each an image view loaded by Glide.
        /// </summary>
        public class ImageFeedAdapter : BaseAdapter<ImageFeedParam>
        {
            readonly Activity CurrentContext;
            readonly List<ImageFeedParam> Images;

            public ImageFeedAdapter(Activity CurrentContext, List<ImageFeedParam> Images)
            {
                this.CurrentContext = CurrentContext;
                this.Images = Images;
            }

            public override ImageFeedParam this[int position] => Images[position];

            public override int Count => Images.Count;

            public override long GetItemId(int position)
            {
                // The item id is the server's image number, not the row position.
                return Images[position].ImgId;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Reuses convertView when it is an ImageView. Each row is a bare ImageView that
                // Glide fills.
                ImageView Image = convertView as ImageView ?? new ImageView(CurrentContext);
                Glide.With(CurrentContext).Load(Images[position].ImageUrl).Into(Image);
                return Image;
            }
        }
    }
}
