/*
 * Activity that lists message templates from the local database through MessageParamAdapter,
 * wrapped in a swing-in animation adapter. On creation, and from the refresh menu item, a
 * DownloadMessages task fetches templates from a web service and stores them through
 * App.SmartDatabse. Back on the UI thread, the task rebuilds the adapters and hands the new one
 * back to the activity. A floating button opens a dialog that saves a new "USER FEED" message.
 * Scrolling past the third row hides that button with a scale-and-fade animation, and Type tells
 * the listener callbacks whether a hide or a show is running.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.View.Animation;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Newtonsoft.Json;

namespace Smart_SMS.Messages
{
   [Activity(Label = "Message Templete")]
    public class MessageTemplete : AppCompatActivity, View.IOnClickListener, AbsListView.IOnScrollListener, IViewPropertyAnimatorListener
    {
        /// <summary>
        /// Current list; it is shared by reference with MessageAdapter until one of them is given a
        /// new list.
        /// </summary>
        private List<MessageParam> MessageList = new List<MessageParam>();
        MessageParamAdapter MessageAdapter;
        Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter AnimAdapt;
        ListView MessageListView;

        FloatingActionButton AddNewMessages;
        EditText NewMsgText;
        Button SaveNow;
        /// <summary>
        /// Kept so OnClick can dismiss the add dialog after a successful save.
        /// </summary>
        Android.Support.V7.App.AlertDialog NewMsgAlertDialog;
        /// <summary>
        /// True from the start of a hide animation until it ends or is cancelled.
        /// </summary>
        public bool IsAnimatingOut = false;
        /// <summary>
        /// Set to 1 by AnimateOut and 2 by AnimateIn; the animator callbacks act only when it is 1.
        /// </summary>
        int Type = 0;

        /// <summary>
        /// Stays null until the options menu is created; DownloadMessages uses ?. on it, so a null
        /// value simply means no spinner.
        /// </summary>
        IMenuItem ProgressMenuItem;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Messages);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            MessageListView = FindViewById<ListView>(Resource.Id.ListMessages);
            MessageListView.VerticalScrollBarEnabled = false;
            // First load from the database, in the order GetAllMessages returns; OnResume then
            // replaces it with the reversed order.
            MessageList = App.SmartDatabse.GetAllMessages();
            MessageAdapter = new MessageParamAdapter(this, MessageList);

            // The animation adapter needs AbsListView set to know which list view it animates.
            AnimAdapt = new Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter(MessageAdapter)
            {
                AbsListView = MessageListView
            };
            MessageListView.Adapter = AnimAdapt;

            AddNewMessages = FindViewById<FloatingActionButton>(Resource.Id.AddMessage);
            MessageListView.SetOnScrollListener(this);
            AddNewMessages.Click += AddNewMessages_Click;

            // The thread pool executor lets this task run alongside other AsyncTasks instead of
            // waiting in the default serial queue.
            new DownloadMessages(this, ProgressMenuItem, MessageAdapter, MessageList, MessageListView, AnimAdapt).ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            
        }
      
        /// <summary>
        /// Also runs right after OnCreate. It reloads and reverses the list and pushes it into the
        /// existing adapter, so returning from another screen shows current data.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            MessageList = App.SmartDatabse.GetAllMessages();
            MessageList.Reverse();
            if (MessageAdapter != null)
            {
                MessageAdapter.MessageLists = MessageList;
                MessageAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Builds the add-message dialog; the builder is disposed once the dialog is created. The
        /// save button is routed to this activity's OnClick.
        /// </summary>
        private void AddNewMessages_Click(object sender, EventArgs e)
        {
            var viewGroup = FindViewById<ViewGroup>(Android.Resource.Id.Content);
            var dialogView = LayoutInflater.From(this).Inflate(Resource.Layout.NewMessagesPopup, viewGroup, false);
            using (var mGroupBuilder = new Android.Support.V7.App.AlertDialog.Builder(this))
            {
                mGroupBuilder.SetView(dialogView);

                NewMsgText = dialogView.FindViewById<EditText>(Resource.Id.EditText);
                SaveNow = dialogView.FindViewById<Button>(Resource.Id.SaveMessag);

                SaveNow.SetOnClickListener(this);

                NewMsgAlertDialog = mGroupBuilder.Create();
            }
            NewMsgAlertDialog.Show();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.download, menu);
            ProgressMenuItem = menu.FindItem(Resource.Id.actionRefresh);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            else if (item.ItemId == Resource.Id.actionRefresh)
            {
                // Refresh runs on the default serial executor, passing the activity's current
                // adapter, list and view references.
                new DownloadMessages(this,ProgressMenuItem,MessageAdapter,MessageList,MessageListView,AnimAdapt).Execute();
            }
            return base.OnOptionsItemSelected(item);
        }
      

        /// <summary>
        /// Validates the text and then inserts it with bound parameters as TYPEID 0, category 'USER
        /// FEED', LANG 'EN' and FLAG 0. That category makes the adapter show the Edit button. The
        /// list is then reloaded, not reversed, into the adapter.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.SaveMessag:
                    {
                        if (string.IsNullOrEmpty(NewMsgText.Text))
                            NewMsgText.SetError("Enter Messages, Please?", null);
                        else
                        {
                            NewMsgText.SetError(null, null);
                            string strQuery = "INSERT INTO MESSAGES(TYPEID,MESSAGES,CATEGORY,LANG,FLAG) VALUES(0, ?,'USER FEED','EN',0)";
                            App.SmartDatabse.Sqldb.ExecSQL(strQuery, new Java.Lang.Object[] { NewMsgText.Text });
                            Toast.MakeText(this, "Message Has Been Saved.", ToastLength.Short).Show();
                            NewMsgAlertDialog.Dismiss();

                            MessageList = App.SmartDatabse.GetAllMessages();
                            if (MessageAdapter != null)
                            {
                                MessageAdapter.MessageLists = MessageList;
                                MessageAdapter.NotifyDataSetChanged();
                            }

                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Called repeatedly while scrolling. Once the fourth row or a later one is at the top, the
        /// button is hidden, otherwise shown, and each call starts the matching animation again.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (firstVisibleItem > 2)
                AnimateOut(AddNewMessages);
            else
                AnimateIn(AddNewMessages);
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }

        /// <summary>
        /// Shrinks and fades the button to zero. This activity is the listener, so OnAnimationEnd
        /// can make it invisible afterwards.
        /// </summary>
        private void AnimateOut(FloatingActionButton FloatButton)
        {
            Type = 1;
            ViewCompat.Animate(FloatButton)
                  .ScaleX(0f)
                  .ScaleY(0f)
                  .Alpha(0f)
                  .SetInterpolator(new FastOutSlowInInterpolator())
                  .WithLayer()
                  .SetListener(this)
                  .Start();
        }
        /// <summary>
        /// The button is made visible first because a finished hide left it invisible. A null
        /// listener keeps the show animation from reaching the callbacks below.
        /// </summary>
        private void AnimateIn(FloatingActionButton FloatButton)
        {
            Type = 2;
            FloatButton.Visibility = ViewStates.Visible;
            ViewCompat.Animate(FloatButton)
                  .ScaleX(1f)
                  .ScaleY(1f)
                  .Alpha(1f)
                  .SetInterpolator(new FastOutSlowInInterpolator())
                  .WithLayer()
                  .SetListener(null)
                  .Start();
        }

        public void OnAnimationCancel(View view)
        {
            if (Type == 1)
                IsAnimatingOut = false;
        }

        /// <summary>
        /// After a completed hide the view becomes invisible, so it no longer takes touches while
        /// scaled to zero.
        /// </summary>
        public void OnAnimationEnd(View view)
        {
            if (Type == 1)
            {
                IsAnimatingOut = false;
                view.Visibility = ViewStates.Invisible;
            }
        }

        public void OnAnimationStart(View view)
        {
            if (Type == 1)
                IsAnimatingOut = true;
        }
        /// <summary>
        /// Background download of the template list. DoInBackground runs on a worker thread and
        /// reaches the UI only through RunOnUiThread; OnPostExecute runs on the UI thread. All the
        /// references it uses are copied from the activity when the task is created.
        /// </summary>
        public class DownloadMessages : AsyncTask
        {
            public Activity CurrentContext;
            public IMenuItem ProgressMenuItem;
            public MessageParamAdapter MessageParamAdapter;
            public List<MessageParam> MessageList;
            public ListView MessageListView;
            public Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter AnimAdapt;

            public DownloadMessages(Activity CurrentContext, IMenuItem ProgressItem, MessageParamAdapter MessageParamAdapter, List<MessageParam> MessageList, ListView MessageListView, Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter AnimAdapt)
            {
                this.CurrentContext = CurrentContext;
                this.ProgressMenuItem = ProgressItem;
                this.MessageParamAdapter = MessageParamAdapter;
                this.MessageList = MessageList;
                this.MessageListView = MessageListView;
                this.AnimAdapt = AnimAdapt;
            }

            private ProgressBar CreateProgress()
            {
                // White indeterminate spinner that replaces the refresh icon while the task runs.
                return new ProgressBar(CurrentContext) { IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor("#FFFFFF")) };
            }

            protected override void OnPreExecute()
            {
                ProgressMenuItem?.SetActionView(CreateProgress());
            }
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                try
                {
                    string Data;

                    // Uses the system default proxy with the default credentials for the request.
                    IWebProxy WProxy = WebRequest.DefaultWebProxy;
                    WProxy.Credentials = CredentialCache.DefaultCredentials;
                    using (WebClient Web = new WebClient { Proxy = WProxy })
                    {
                        Data = Web.DownloadString("https://www.sms-portal.example/profile/smartsms.php?Action=DownloadMessage");
                        if (!string.IsNullOrEmpty(Data))
                        {
                            // Each entry is stored in the database. Entries with language "HI" are
                            // HTML-decoded first, so an entity such as &amp; becomes &.
                            SmsClass[] _list = JsonConvert.DeserializeObject<SmsClass[]>(Data);
                            foreach (var pack in _list)
                            {
                                if (pack.Language == "HI")
                                    pack.Messages = WebUtility.HtmlDecode(pack.Messages);
                                App.SmartDatabse.InsertNewMessages(App.Escape(pack.Messages), pack.ServerId, pack.Category, pack.ImgeData, pack.TextData, pack.PlanId, pack.Language, pack.Flag);
                            }
                            // Replaces only this task's list, which OnPostExecute then binds; the
                            // activity's own MessageList field keeps its old value.
                            MessageList = App.SmartDatabse.GetAllMessages();
                        }
                        else
                        {
                            CurrentContext.RunOnUiThread(() =>
                            {
                                Toast.MakeText(CurrentContext, "Message Failed To Download.", ToastLength.Short).Show();
                            });
                        }
                    }
                }
                catch (System.Exception Ex)
                {
                    // Any failure is logged with its method, class and message, then shown as a
                    // toast. The task still returns normally, so OnPostExecute rebinds whatever
                    // list the task holds.
                    Dictionary<string, string> MyCusData = new Dictionary<string, string>();
                    MyCusData.Add("Method", "DownloadMessages");
                    MyCusData.Add("Class", "MessageTemplete.cs");
                    MyCusData.Add("Error", Ex.Message);
                    App.LogError(Ex, MyCusData);
                    CurrentContext.RunOnUiThread(() =>
                    {
                        Toast.MakeText(CurrentContext, Ex.Message, ToastLength.Short).Show();
                    });
                }
                return null;
            }

            /// <summary>
            /// Builds a fresh adapter and animation wrapper around the downloaded list and installs
            /// them on the list view. The new adapter is written back to the activity so later
            /// OnResume and save refreshes update the one on screen. Finally the spinner is
            /// removed.
            /// </summary>
            protected override void OnPostExecute(Java.Lang.Object result)
            {
                MessageParamAdapter = new MessageParamAdapter(CurrentContext, MessageList);
                AnimAdapt = new Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared.SwingBottomInAnimationAdapter(MessageParamAdapter)
                {
                    AbsListView = MessageListView
                };
                MessageListView.Adapter = AnimAdapt;
                ((MessageTemplete)CurrentContext).MessageAdapter = MessageParamAdapter;
                MessageParamAdapter.NotifyDataSetChanged();
                ProgressMenuItem?.SetActionView(null);
            }

            /// <summary>
            /// Shape of one downloaded template; every field arrives as a string, including the ids
            /// and the flag.
            /// </summary>
            public class SmsClass
            {
                [JsonProperty("Id")]
                public string Id { get; set; }

                [JsonProperty("server_id")]
                public string ServerId { get; set; }

                [JsonProperty("type_id")]
                public string TypeId { get; set; }

                [JsonProperty("messages")]
                public string Messages { get; set; }

                [JsonProperty("category")]
                public string Category { get; set; }

                [JsonProperty("img_data")]
                public string ImgeData { get; set; }

                [JsonProperty("plan_id")]
                public string PlanId { get; set; }

                [JsonProperty("txt_data")]
                public string TextData { get; set; }

                [JsonProperty("language")]
                public string Language { get; set; }

                [JsonProperty("flag")]
                public string Flag { get; set; }
            }
        }
    }


}
