/*
 * App.SelectedCall must be set before this activity starts, because DisplayData reads it with no
 * null check. OnCreate finds the views and calls DisplayData once. That call loads the photo or
 * the app logo into a circle, writes the title and hands GetCallLog's date groups to
 * CallLogAdapter. The toolbar's up arrow finishes the activity. Deletes made in the sheets change
 * the adapter's list in place, but nothing is reloaded from the database while the screen stays
 * open.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Content;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;

namespace Smart_SMS.ICallLog
{
    /// <summary>
    /// Screen for a single contact, App.SelectedCall, showing the photo, name and number, and the
    /// grouped history.
    /// </summary>
    [Activity(Label = "", Theme = "@style/AppTheme.NoActionBar")]
    public class NewCallLogView : AppCompatActivity
    {
        public ImageView ProfileImage;
        public TextView ProfileTitle;
        public RecyclerView CallLogRecycler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewCallLogLayout);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.NewCallLogToolbar);
            // The up arrow is enabled only when the layout has this toolbar.
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            ProfileImage = FindViewById<ImageView>(Resource.Id.NewCallLogImage);
            ProfileTitle = FindViewById<TextView>(Resource.Id.NewCallLogTitle);
            CallLogRecycler = FindViewById<RecyclerView>(Resource.Id.NewCallLogRecycler);

            DisplayData();

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home finishes the activity, and the base handler still runs afterwards.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        public void DisplayData()
        {
            // Circle crop with both caches skipped and a millisecond signature, so a changed
            // contact photo is fetched again rather than served from cache.
            var options = new RequestOptions();
            options.CircleCrop();
            options.Apply(RequestOptions.SkipMemoryCacheOf(true));
            options.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
            options.Apply(RequestOptions.SignatureOf(new Com.Bumptech.Glide.Signature.ObjectKey(System.DateTime.Now.Millisecond)));

            // A non-empty PhotoId is passed to Glide as is; otherwise the app logo is shown.
            if (!string.IsNullOrEmpty(App.SelectedCall.PhotoId)) { Glide.With(this).Load(App.SelectedCall.PhotoId).Apply(options).Into(ProfileImage); }
            else Glide.With(this).Load(Resource.Drawable.MyLogo).Apply(options).Into(ProfileImage);

            // With a name, the name is on the first line and the formatted number on the second;
            // otherwise only the number is shown.
            if (!string.IsNullOrEmpty(App.SelectedCall.CellName)) { ProfileTitle.Text = App.SelectedCall.CellName + "\n" + App.ReFormatMobile(App.SelectedCall.CellNumber); }
            else ProfileTitle.Text = App.ReFormatMobile(App.SelectedCall.CellNumber);

            // The returned list goes to the adapter uncopied, so deletes made in the sheets remove
            // entries from this same list.
            var DateGroups = App.SmartDatabse.GetCallLog(App.SelectedCall.CellNumber);

            var LogAdapter = new CallLogAdapter(this, DateGroups);
            CallLogRecycler.SetAdapter(LogAdapter);
        }

    }
}
