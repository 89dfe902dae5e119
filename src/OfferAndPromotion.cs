/*
 * Shows a promotional offer screen. OnCreate binds the views, registers the activity as listener
 * for both offer buttons and the pay and cancel buttons, then starts DisplayOffer, which takes the
 * offer from App.Offer or downloads it and fills the title, image and buttons. An offer button
 * either opens its URL with a view intent or, when marked as a payment, stores the URL in
 * PaymentUrl and slides in a confirmation card whose pay button opens it. The share item runs
 * ShareImage, which fetches the image on a worker thread and offers it to a share chooser.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using evroren.smartsms;
using Java.IO;
using Java.Lang;
using Java.Util.Concurrent;
using Newtonsoft.Json;
using Smart_SMS.HelperClass;
using System;

namespace Smart_SMS
{
    /// <summary>
    /// One OnClick serves all four clickable views, told apart by view id.
    /// </summary>
    [Activity(Label = "Offer And Promotion")]
    public class OfferAndPromotion : AppCompatActivity, View.IOnClickListener
    {
        public ProgressBar OfferProgressbar;
        public LinearLayout ButtonOne, ButtonTwo;
        public TextView ButtonOneText, ButtonTwoText, PaymentText;
        public ImageView OnlineImages;
        public CardView BuyerConfirmation;
        public Button ConfirmPayment, DismissPayment;
        public IMenuItem EyeOn, EyeOff;
        /// <summary>
        /// Null until DisplayOffer succeeds; OnClick and the share action check it before use.
        /// </summary>
        public OfferClass Offer;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.offer);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            OfferProgressbar = FindViewById<ProgressBar>(Resource.Id.offerprogressBar);
            OnlineImages = FindViewById<ImageView>(Resource.Id.imageOnline);
            ButtonOneText = FindViewById<TextView>(Resource.Id.offerbtnTextOne);
            ButtonTwoText = FindViewById<TextView>(Resource.Id.offerbtnTextTwo);
            PaymentText = FindViewById<TextView>(Resource.Id.txtPayMessage);
            ButtonOne = FindViewById<LinearLayout>(Resource.Id.offerbtnOne);
            ButtonTwo = FindViewById<LinearLayout>(Resource.Id.offerbtnTwo);
            ConfirmPayment = FindViewById<Button>(Resource.Id.btnPay);
            DismissPayment = FindViewById<Button>(Resource.Id.btncancelOk);
            BuyerConfirmation = FindViewById<CardView>(Resource.Id.PaymentMessageCard);
            OfferProgressbar.Visibility = ViewStates.Visible;
            ButtonOne.SetOnClickListener(this);
            ButtonTwo.SetOnClickListener(this);
            ConfirmPayment.SetOnClickListener(this);
            DismissPayment.SetOnClickListener(this);
            // DisplayOffer is async void, so OnCreate returns before any download ends and taps
            // can arrive while Offer is still null.
            DisplayOffer();
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.Eye_only_menu, menu);
            EyeOn = menu.FindItem(Resource.Id.EyeOn);
            EyeOff = menu.FindItem(Resource.Id.EyeOff);
            EyeOn.SetVisible(false);
            EyeOff.SetVisible(false);
            return base.OnCreateOptionsMenu(menu);
        }

        public async void DisplayOffer()
        {
            try
            {
                OfferProgressbar.Visibility = ViewStates.Visible;

                // Reuses the offer held by App, so a download happens only when it holds none.
                Offer = App.Offer;

                if (Offer == null)
                {
                    string OfferData = await App.DownloadString("https://offers.example/offer.txt");
                    // Invalid JSON leaves Offer null; the next line then throws, the catch logs
                    // it, and the progress bar is still hidden below.
                    if (App.IsValidJson<OfferClass>(OfferData))
                    {
                        App.Offer = JsonConvert.DeserializeObject<OfferClass>(OfferData);
                        Offer = App.Offer;
                    }
                }

                // Assumes Blsms is present; a null there also falls into the catch.
                SupportActionBar.Title = Offer.Blsms.Title;

                // Skipping the memory cache, storing nothing on disk and keying on the current
                // millisecond (0 to 999) ask Glide for a fresh image on each display.
                RequestOptions myOptions = new RequestOptions();
                myOptions.Apply(RequestOptions.SkipMemoryCacheOf(true));
                myOptions.Apply(RequestOptions.DiskCacheStrategyOf(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None));
                myOptions.Apply(RequestOptions.SignatureOf(new Com.Bumptech.Glide.Signature.ObjectKey(DateTime.Now.Millisecond)));

                Glide.With(this).Load(Offer.Blsms.Imageurl.ToString()).Apply(myOptions).Into(OnlineImages);
                ButtonOneText.Text = Offer.Blsms.Button1Text.ToUpper();
                ButtonTwoText.Text = Offer.Blsms.Button2Text.ToUpper();
                // Only the exact text N hides a button; Y, n, an empty string or null all leave it
                // visible.
                if (Offer.Blsms.Showbutton1 == "N")
                    ButtonOne.Visibility = ViewStates.Gone;
                else
                    ButtonOne.Visibility = ViewStates.Visible;
                if (Offer.Blsms.Showbutton2 == "N")
                    ButtonTwo.Visibility = ViewStates.Gone;
                else
                    ButtonTwo.Visibility = ViewStates.Visible;
                // With Everytime set to N, the OfferPage flag is turned off and today's date is
                // stored as yyyy-MM-dd text.
                if (Offer.Blsms.Everytime == "N")
                {
                    App.SetPrefrences("OfferPage", false);
                    App.SetPrefrences("OfferPageDate", DateTime.Now.Date.ToString("yyyy'-'MM'-'dd"));
                }
            }
            catch (System.Exception Ex) { App.LogError(Ex); }
            // Outside the try, so the bar is hidden after success and after any logged failure.
            OfferProgressbar.Visibility = ViewStates.Gone;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            else if (item.ItemId == Resource.Id.ActionShare && Offer != null)
            {
                // Like the buttons, sharing before the offer loads, or after it failed, does nothing.
                new ShareImage(this, Offer.Blsms.Imageurl.ToString()).Execute();
            }
            return base.OnOptionsItemSelected(item);
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.offerbtnOne:
                    if (Offer != null)
                    {
                        // Only the exact value Y goes through the confirmation card, where the pay
                        // button opens the URL later; any other value opens it at once.
                        if (Offer.Blsms.Button1Payment == "Y")
                        {
                            PaymentUrl = Offer.Blsms.Button1Url.ToString();
                            // The card reads Dear, the user name and a comma, a blank line, then
                            // the offer's dialog text.
                            ShowAlert("Dear " + App.AppUserName + ",\n\n" + Offer.Blsms.Dialogtext);
                        }
                        else
                        {
                            Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Offer.Blsms.Button1Url.ToString()));
                            StartActivity(i);
                        }
                    }
                    break;
                case Resource.Id.offerbtnTwo:
                    if (Offer != null)
                    {
                        if (Offer.Blsms.Button2Payment == "Y")
                        {
                            PaymentUrl = Offer.Blsms.Button2Url.ToString();
                            ShowAlert("Dear " + App.AppUserName + ",\n\n" + Offer.Blsms.Dialogtext);
                        }
                        else
                        {
                            Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Offer.Blsms.Button2Url.ToString()));
                            StartActivity(i);
                        }
                    }
                    break;
                case Resource.Id.btnPay:
                    // PaymentUrl starts empty and is set only by a payment button, so with no URL
                    // the pay button just closes the card like cancel.
                    if (string.IsNullOrEmpty(PaymentUrl))
                    {
                        BuyerConfirmation.Animate().TranslationY(0);
                        BuyerConfirmation.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        // PaymentUrl is not cleared and the card stays visible, so returning and
                        // pressing pay again opens the same URL.
                        Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(PaymentUrl));
                        StartActivity(i);
                    }
                    break;
                case Resource.Id.btncancelOk:
                    BuyerConfirmation.Animate().TranslationY(0);
                    BuyerConfirmation.Visibility = ViewStates.Gone;
                    break;
            }
        }
        /// <summary>
        /// The card is made visible first, so the slide_in_up animation plays on a shown view.
        /// </summary>
        public void ShowAlert(string AlertText)
        {
            BuyerConfirmation.Visibility = ViewStates.Visible;
            Animation slider = AnimationUtils.LoadAnimation(this, Resource.Animation.slide_in_up);
            BuyerConfirmation.StartAnimation(slider);
            PaymentText.Text = AlertText;
        }
        public string PaymentUrl = "";
        /// <summary>
        /// OnPreExecute and OnPostExecute run on the UI thread around DoInBackground on a worker,
        /// so the progress bar brackets the download.
        /// </summary>
        public class ShareImage : AsyncTask
        {
            public OfferAndPromotion Current;
            public string Url;
            /// <summary>
            /// Set by DoInBackground and read by OnPostExecute; the task's result value is not used
            /// for this.
            /// </summary>
            public Java.Lang.Object JavaFile;
            public ShareImage(OfferAndPromotion Current, string Url)
            {
                this.Current = Current;
                this.Url = Url;
            }
            protected override void OnPreExecute()
            {
                base.OnPreExecute();
                Current.OfferProgressbar.Visibility = ViewStates.Visible;
            }
            /// <summary>
            /// Blocks the worker thread until Glide finishes; 500 by 500 is the requested size. A
            /// failed download is logged and leaves JavaFile null.
            /// </summary>
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                try { JavaFile = Com.Bumptech.Glide.Glide.With(Current).DownloadOnly().Load(Url).Submit(500, 500).Get(); }
                catch (System.Exception Ex) { App.LogError(Ex); }
                // The downloaded file travels in JavaFile, so the returned result is always null.
                return null;
            }
            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                // Hidden before the check, so the bar clears even when nothing is shared.
                Current.OfferProgressbar.Visibility = ViewStates.Gone;
                // A failed download leaves JavaFile null and shares nothing.
                if (JavaFile != null && ((File)JavaFile).Exists())
                {
                    Intent shareIntent = new Intent();
                    shareIntent.SetAction(Intent.ActionSend);
                    // The type is image/gif whatever format the offer image is in.
                    shareIntent.SetType("image/gif");
                    shareIntent.PutExtra(Intent.ExtraStream, FilesProvider.GetPhotoUri(Current.ApplicationContext, (File)JavaFile));
                    // A chooser titled Share with lets the user pick the receiving app.
                    Current.StartActivity(Intent.CreateChooser(shareIntent, "Share with"));
                }
            }
        }
    }
}
