/*
 * Shows the conversation with one contact, which is read from the shared App.MsgSent group, and
 * lets the user send messages from it. ReadMessage loads that contact's messages on a background
 * thread, then calls OnUserMessageLoadCompleted on the UI thread, which binds a new adapter and
 * swipe handler. Sending goes through SendMessagesToUser, with this activity passed as all three
 * arguments. The refresh and status-change callbacks each start a new ReadMessage, so the list is
 * rebuilt from the database after every change. The attach button opens the template picker with
 * request code 1008, and OnActivityResult copies the chosen text into the input box.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Bumptech.Glide.Request;
using System;
using System.Collections.Generic;

namespace Smart_SMS.Messages
{
    [Activity(Label = "", Theme = "@style/AppTheme.NoActionBar")]
    public class MessageGroupsForSingleUsers : Android.Support.V7.App.AppCompatActivity, Android.Views.View.IOnClickListener, IOnMessageLoadComplete, IRequestRefresh, IOnMessageStatusChangeListner
    {
        /// <summary>
        /// Keyboard service used in OnCreate to keep the soft keyboard closed while the text box
        /// has focus.
        /// </summary>
        InputMethodManager Input;
        EditText MessageText;
        ImageButton SendNow;
        ImageView AttachImage;
        ImageView ProfileIcon;
        TextView ProfileTitle;
        RecyclerView MessageRecyclerHistory;
        SingleMessageAdapter CallAdapter;
        /// <summary>
        /// Kept so the previous helper can be detached before a new one is attached on reload.
        /// </summary>
        ItemTouchHelper SwipeHelper;
        protected override void OnCreate(Bundle savedInstanceState)
        {
			base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.message_group_single_user);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The keyboard starts hidden. The text box is then given focus and the keyboard is
            // closed again, so the cursor is ready without the keyboard covering the list.
            Window.SetSoftInputMode(SoftInput.StateHidden);
            Input = (InputMethodManager)GetSystemService(Android.Support.V7.App.AppCompatActivity.InputMethodService);
            MessageText = (EditText)FindViewById(Resource.Id.MessageText);
            MessageText.RequestFocus();
            Input.HideSoftInputFromWindow(MessageText.WindowToken, HideSoftInputFlags.None);
            ProfileIcon = (ImageView)FindViewById(Resource.Id.ProfileIcon);
            // Glide draws the avatar cropped to a circle and shows the default avatar image until
            // loading finishes.
            var requestOptions = new RequestOptions();
            requestOptions.CircleCrop();
            requestOptions.Placeholder(Resource.Mipmap.DefaultAvatar);
            Com.Bumptech.Glide.Glide.With(this).Load(Resource.Mipmap.UserAvatar).Apply(requestOptions).Into(ProfileIcon);

            ProfileTitle = (TextView)FindViewById(Resource.Id.ChatProfileName);
            // When the saved name equals the number, the title shows only the number, on one line.
            // Otherwise it shows the name on the first line and the number below it.
            if (App.MsgSent.MessageTo == App.MsgSent.MobileNumber)
                ProfileTitle.Text = App.MsgSent.MessageTo;
            else
                ProfileTitle.Text = App.MsgSent.MessageTo + "\n" + App.MsgSent.MobileNumber;

            SendNow = (ImageButton)FindViewById(Resource.Id.SendMessageButton);
            AttachImage = (ImageView)FindViewById(Resource.Id.AttachFileButton);
            MessageRecyclerHistory = FindViewById<RecyclerView>(Resource.Id.MessageRecyclerHistory);
            // StackFromEnd fills the list from the bottom, so the last messages sit just above the
            // input box, as in a chat.
            LinearLayoutManager layoutManager =
                new LinearLayoutManager(this) { StackFromEnd = true };
            MessageRecyclerHistory.SetLayoutManager(layoutManager);
            SendNow.SetOnClickListener(this);
            AttachImage.SetOnClickListener(this);
            // First load of the conversation; the result arrives in OnUserMessageLoadCompleted.
            new ReadMessage(App.MsgSent, this).Execute();
        }

        /// <summary>
        /// Group callback required by IOnMessageLoadComplete; this screen only loads single
        /// messages.
        /// </summary>
        public void MessageOnLoadCompleted(List<MessageSentGroup> MsgList) { }
        /// <summary>
        /// Each reload builds a new adapter and swaps the ItemTouchHelper on the RecyclerView for
        /// one bound to it, so swipes always reach the adapter on screen.
        /// </summary>
        public void OnUserMessageLoadCompleted(List<MessageSentSingle> MsgList)
        {
            CallAdapter = new SingleMessageAdapter(this, MsgList);
            MessageRecyclerHistory.SetAdapter(CallAdapter);
            SwipeHelper?.AttachToRecyclerView(null);
            SwipeHelper = new ItemTouchHelper(new SwipeToDeleteSingle(this, CallAdapter));
            SwipeHelper.AttachToRecyclerView(MessageRecyclerHistory); 
        }

        public void OnClick(Android.Views.View v)
        {
            switch(v.Id)
            {
                case Resource.Id.SendMessageButton:
                    // An empty or null text box does nothing, so no blank message is sent.
                    if(!string.IsNullOrEmpty(MessageText.Text))
                    {
                        Random random = new Random();
                        // Random.Next gives a non-negative int below int.MaxValue, which is passed
                        // along with the message. A new Random is created on each click.
                        int RandomId = random.Next();
                        // This activity implements IRequestRefresh and
                        // IOnMessageStatusChangeListner, whose handlers below reload the
                        // conversation.
                        SendMessage.SendMessagesToUser SendMsg = new SendMessage.SendMessagesToUser(this, this, this);
                        // The send date is formatted year-month-day, with quoted literal hyphens
                        // so the separator does not depend on culture.
                        SendMsg.ProcessMessage(App.MsgSent.MobileNumber, MessageText.Text, DateTime.Now.ToString("yyyy'-'MM'-'dd"), "2", App.SimType, RandomId); 
                        // Cleared only after ProcessMessage returns, so the text was already
                        // handed off.
                        MessageText.Text = ""; 
                    }
                    break;
                case Resource.Id.AttachFileButton:
                    // Sets shared App state before the template picker opens.
                    App.MessageType = "ImportMessage";
                    Android.Content.Intent MsgTempIntent = new Android.Content.Intent(this, typeof(MessageTemplete));
                    // Request code 1008 is the one OnActivityResult checks for.
                    this.StartActivityForResult(MsgTempIntent,1008);
                    break;
            }
        }

        /// <summary>
        /// Reloads the whole conversation from the database instead of patching the current
        /// adapter.
        /// </summary>
        public void OnRequestRefresh()
        {
            new ReadMessage(App.MsgSent, this).Execute();
        }
        

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Results that are cancelled, or that belong to other request codes, are ignored.
            if (resultCode == Result.Ok && requestCode == 1008)
            {
                string SelectedTempMessage = data.GetStringExtra("SelectedMessage");
                MessageText.Text = SelectedTempMessage;
                // Moves the cursor to the end of the inserted template so typing continues after
                // it.
                MessageText.SetSelection(SelectedTempMessage.Length);
            }
        }

        /// <summary>
        /// A status change reloads the list so each message's MsgStatus shows its new value.
        /// </summary>
        public void OnMessageStatusChange()
        {
            new ReadMessage(App.MsgSent, this).Execute();
        }

        /// <summary>
        /// Runs the per-contact database query off the UI thread. The field carries the result from
        /// DoInBackground to OnPostExecute, which runs on the UI thread.
        /// </summary>
        public class ReadMessage : Android.OS.AsyncTask
        {
            MessageSentGroup MsgSent;
            IOnMessageLoadComplete Listner;
            List<MessageSentSingle> MessageSentSingle;
            public ReadMessage(MessageSentGroup MsgSent, IOnMessageLoadComplete Listner)
            {
                this.MsgSent = MsgSent;
                this.Listner = Listner;
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // The query uses both the number and the group's Flags, so the same number under
                // different flags gives different message sets.
                MessageSentSingle = App.SmartDatabse.SingleMessages(MsgSent.MobileNumber,MsgSent.Flags);
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                // Delivers the list through the per-user callback, not the group callback.
                Listner.OnUserMessageLoadCompleted(this.MessageSentSingle);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's up arrow closes this screen, and the item is still passed to the base
            // class.
            if (item.ItemId == Android.Resource.Id.Home) Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
