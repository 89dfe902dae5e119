/*
 * Binds contact rows to a list and carries out each row's actions against the EXCEPTIONCONTACTS
 * table: adding to the current white or black list, editing an entry through a dialog, and
 * deleting. Which action a tap performs depends on shared App state (ExceptionType,
 * IsMultiColumnPicker, ItemContact), which OnClick sets before calling AddContactToType,
 * ShowExceptionDialog or DeleteContact. ShowExceptionDialog binds the dialog's views to fields of
 * this adapter, DisplayData fills them from App.ItemContact, and the dialog's buttons come back to
 * OnClick. ContactList is what the list shows, while TempListContact holds the full set that
 * Filter searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Net;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Content.PM;
using Android.Runtime;
using Android.Database;
using Android.Gms.Tasks;
using Xamarin.Essentials;
using Android.Views.InputMethods;
using Android.Support.V7.App;

using Object = Java.Lang.Object;
using AlertDialog = Android.Support.V7.App.AlertDialog;


using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Smart_SMS.Messages;
using Android.Support.Design.Widget;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;
using System.IO;
using static Android.Provider.ContactsContract;


namespace Smart_SMS.ContactDisplay
{
    /// <summary>
    /// Also listens to its own row buttons, the dialog buttons and the dialog radio buttons,
    /// telling them apart by view id or by reference.
    /// </summary>
    public class ContactItemAdapter : BaseAdapter<ContactItemParam>, View.IOnClickListener , CompoundButton.IOnCheckedChangeListener
    {
        #region Variable
        /// <summary>
        /// Rows are built from this list; Filter clears and refills it in place, and it may be the
        /// very list object the owner passed in.
        /// </summary>
        public List<ContactItemParam> ContactList;

        public Activity CurrentContext;

        public ImageView ContactProfile;
        public TextView TxtName;
        public TextView TxtMobile;
        public RadioButton IncomingOnly;
        public RadioButton OutgoingOnly;
        public RadioButton EveryType;

        /// <summary>
        /// Static so the static OnActivityResult can put a picked message into it; it refers to the
        /// message box of the most recently opened dialog.
        /// </summary>
        public static EditText MsgForUser;
        public Button BtnAddConfirm;
        public Button BtnEditConfirm;
        public Button BtnImport;

        InputMethodManager Imm;

        /// <summary>
        /// Contact shown in the dialog, copied from App.ItemContact by DisplayData; the
        /// parameterless AddContactToType and EditContactToType save it.
        /// </summary>
        public ContactItemParam Param;

        private const int MessagePickerId = 1000;

        public AlertDialog AlertDialog;
        /// <summary>
        /// Full, unfiltered set that Filter searches; it starts as a copy of the constructor's
        /// list.
        /// </summary>
        public List<ContactItemParam> TempListContact;
        #endregion

        /// <summary>
        /// Call direction saved with an entry, as an App.Preference.CallType value. DisplayData
        /// sets it for each dialog, Incoming for a new contact, until one of the radio buttons
        /// changes it.
        /// </summary>
        int CallTypeAllowed = (int)App.Preference.CallType.Incoming;

        #region Constructor
        public ContactItemAdapter(Activity Con, List<ContactItemParam> ListContact)
        {
            CurrentContext = Con;
            ContactList = ListContact;
            TempListContact = new List<ContactItemParam>();
            // Copied into a new list so clearing ContactList during a search leaves the full set
            // intact.
            TempListContact.AddRange(ListContact);
        }
        #endregion Constructor
        #region Override Method

        public override ContactItemParam this[int position] => ContactList[position];

        public override int Count => ContactList.Count;

        public override long GetItemId(int position)
        {
            // The position doubles as the ID, so an ID names a place in the current, possibly
            // filtered, list rather than a contact.
            return position;
        }

        public override int GetItemViewType(int position)
        {
            return 2;
        }

        /// <summary>
        /// Public wrapper so the activity can ask for a redraw after replacing ContactList and
        /// TempListContact.
        /// </summary>
        public void NotifyWhenDataSetChanged() {

            NotifyDataSetChanged();
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContactItemParam Con = ContactList[position];
            // A view is inflated only when none is offered for reuse; its child views are kept in
            // a ViewHolder stored in Tag so later binds skip FindViewById.
            if (convertView == null)
            {
                convertView = CurrentContext.LayoutInflater.Inflate(Resource.Layout.ContactItems, null);
                ViewHolder ViewHolder = new ViewHolder
                {
                    ContactName = convertView.FindViewById<TextView>(Resource.Id.ConName),
                    ContactNumber = convertView.FindViewById<TextView>(Resource.Id.ConNumber),
                    AddToPreference = convertView.FindViewById<Button>(Resource.Id.BtnAdd),
                    ManagePreference = convertView.FindViewById<Button>(Resource.Id.BtnManage),
                    DeletePreference = convertView.FindViewById<Button>(Resource.Id.BtnDelete),
                    ProfilePic = convertView.FindViewById<ImageView>(Resource.Id.ContactImg),
                    DividerView = convertView.FindViewById<View>(Resource.Id.DividerLine),
                    CommonData = Con
                };
                convertView.Tag = ViewHolder;
            }


            ViewHolder holder = (ViewHolder)convertView.Tag;
            holder.ContactName.Text = Con.Name;
            holder.ContactNumber.Text = Con.Phone;
            // Images are cropped to a circle and neither memory- nor disk-cached; the signature
            // key is the current millisecond (0 to 999), so most binds get a new key and load the
            // photo afresh instead of showing a recycled one.
            var reqOptions = new RequestOptions();
            reqOptions.CircleCrop();


            reqOptions.Apply(RequestOptions.SkipMemoryCacheOf(true));
            reqOptions.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
            reqOptions.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));


            // A null or empty photo URI falls back to the account drawable.
            if (!string.IsNullOrEmpty(Con.PhotoUri))
                Glide.With(CurrentContext).Load(Con.PhotoUri).Apply(reqOptions).Into(holder.ProfilePic);
            else
                Glide.With(CurrentContext).Load(Resource.Drawable.account).Apply(reqOptions).Into(holder.ProfilePic);


            // BlackListed allows only removal and WhiteListed allows management and removal; any
            // other value lets the contact be added.
            if (Con.ExceptionType == (int)Activities.ExceptionType.BlackListed)
            {
                holder.DeletePreference.Visibility = ViewStates.Visible;
                holder.AddToPreference.Visibility = ViewStates.Gone;
                holder.ManagePreference.Visibility = ViewStates.Gone;
            }
            else if (Con.ExceptionType == (int)Activities.ExceptionType.WhiteListed)
            {
                holder.DeletePreference.Visibility = ViewStates.Visible;
                holder.AddToPreference.Visibility = ViewStates.Gone ;
                holder.ManagePreference.Visibility = ViewStates.Visible; 
            }
            else {
                holder.DeletePreference.Visibility = ViewStates.Gone;
                holder.AddToPreference.Visibility = ViewStates.Visible;
                holder.ManagePreference.Visibility = ViewStates.Gone;
            }

            // Each button keeps its row position under its own id as key, which is how OnClick
            // reads it back with v.GetTag(v.Id); it is set on every bind because a reused view may
            // now show another row.
            holder.AddToPreference.SetTag(Resource.Id.BtnAdd, position);
            holder.ManagePreference.SetTag(Resource.Id.BtnManage, position);
            holder.DeletePreference.SetTag(Resource.Id.BtnDelete, position);

            holder.AddToPreference.SetOnClickListener(this);
            holder.ManagePreference.SetOnClickListener(this);
            holder.DeletePreference.SetOnClickListener(this);


            // Second pass over the Add button: an added or selected entry hides Add and the
            // divider, a listed entry keeps Add hidden, and any other shows Add and the divider.
            // For example, a BlackListed contact with IsAdded false shows only Delete.
            if (Con.IsAdded == true)
            {
                holder.AddToPreference.Visibility = ViewStates.Gone;
                holder.DividerView.Visibility = ViewStates.Gone;
            }
            else
            {
                if ( Con.ExceptionType == (int)Activities.ExceptionType.WhiteListed || Con.ExceptionType == (int)Activities.ExceptionType.BlackListed) {
                    holder.AddToPreference.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.AddToPreference.Visibility = ViewStates.Visible;
                    holder.DividerView.Visibility = ViewStates.Visible;
            }
            }

            return convertView;

        }

        /// <summary>
        /// Row buttons find their contact through the position in their tag; the dialog buttons act
        /// on Param and the dialog fields instead.
        /// </summary>
        public void OnClick(View v)
        {
            var position = 0;

            switch (v.Id)
            {
                case Resource.Id.BtnAdd:

                    position = (int)v.GetTag(v.Id);

                    // App.ItemContact is the shared hand-off to the dialog and save methods, so it
                    // must be set before they run.
                    App.ItemContact = ContactList[position];

                    // What Add does depends on the screen mode in App. WhiteListed opens the dialog
                    // to choose a direction and message, BlackListed saves at once, and the bulk
                    // picker only gathers contacts in memory.
                    if ((App.ExceptionType == (int)Activities.ExceptionType.WhiteListed) && (!App.IsMultiColumnPicker))

                    {
                        ShowExceptionDialog(App.ExceptionType);
                    }
                    else if ((App.ExceptionType == (int)Activities.ExceptionType.BlackListed) && (!App.IsMultiColumnPicker))
                    {
                        AddContactToType(App.ItemContact);
                    }
                    else
                    {
                        if (App.IsMultiColumnPicker)
                        {
                            // Duplicates are found by phone number, so two contact entries with
                            // the same number count as one selection.
                            var item = App.BulkItemContact.Where(x => x.Phone == App.ItemContact.Phone).ToList().FirstOrDefault();

                            if (item == null)
                            {
                                App.BulkItemContact.Add(App.ItemContact);

                                // Marking IsAdded hides this row's Add button on the redraw that
                                // follows.
                                ContactList[position].IsAdded = true;

                                Toast.MakeText(CurrentContext, App.ItemContact.Name + " Selected.", ToastLength.Short).Show();

                                NotifyDataSetChanged();
                            }
                            else
                                Toast.MakeText(CurrentContext, App.ItemContact.Name + " Already Added.", ToastLength.Short).Show();
                        }
                    }
                    break;
                case Resource.Id.BtnManage:

                    position = (int)v.GetTag(v.Id);
                    App.ItemContact = ContactList[position];
                    // Manage opens the same dialog; DisplayData switches it to edit mode when the
                    // entry's IsExisting is true.
                    ShowExceptionDialog(App.ExceptionType);

                    break;
                case Resource.Id.BtnDelete:
                    position = (int)v.GetTag(v.Id);
                    App.ItemContact = ContactList[position];
                    // Deletion keys on ConId, the row ID in EXCEPTIONCONTACTS, not on the phone
                    // number.
                    DeleteContact(App.ItemContact);
                    break;
                case Resource.Id.BtnAddConfirm:

                    AddContactToType();
                    // Imm and MsgForUser are set by ShowExceptionDialog, so this case relies on
                    // the dialog having been opened.
                    Imm.HideSoftInputFromWindow(MsgForUser.WindowToken, HideSoftInputFlags.None);
                    break;

                case Resource.Id.BtnSaveConfirm:

                    EditContactToType();

                    break;

                case Resource.Id.BtnImport:

                    App.MessageType = "Pick Message";

                    // The chosen message returns to the activity's OnActivityResult, which
                    // forwards this request code to the static OnActivityResult below.
                    CurrentContext.StartActivityForResult(typeof(MessageTemplete), MessagePickerId);

                    break;
            }

        }

        /// <summary>
        /// Static so the activity can forward results without holding an adapter; null data leaves
        /// the message text as it was.
        /// </summary>
        public static void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if(requestCode == MessagePickerId)
            {
                if (data != null)
                MsgForUser.Text = data.GetStringExtra("SelectedMessage");
            }
        }
        #endregion Override Method
        #region Methods
        /// <summary>
        /// One-tap save used outside the dialog: no direction or message is chosen, so call type 0,
        /// an empty message and FLAG 0 are stored.
        /// </summary>
        public void AddContactToType(ContactItemParam Param)
        {
            // Single quotes are doubled for SQL literals, so O'Neil becomes O''Neil, and a null
            // field concatenates as an empty literal. App.InsertQuery is set to the lookup before
            // IsValueExisted is read and to the insert before InsertData is read, so these steps
            // must stay in this order.
            App.InsertQuery = "SELECT * FROM EXCEPTIONCONTACTS WHERE CONTACTNUMBER = '" + Param.Phone?.Replace("'", "''") + "' AND EXCEPTIONTYPE = " + App.ExceptionType.ToString();
            // A match needs both the number and the current list type, so the same number may
            // still be added to the other list.
            if (!App.SmartDatabse.IsValueExisted)
            {
                App.InsertQuery = "INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME,CONTACTNUMBER,CONTACTPHOTO,EXCEPTIONTYPE,CALLTYPEFLAG,CUSMESSAGE,FLAG) VALUES('" + Param.Name?.Replace("'", "''") + "', '" + Param.Phone?.Replace("'", "''") + "','" + Param.PhotoUri?.Replace("'", "''") + "'," + App.ExceptionType.ToString() + ",0,'', 0)";
                if (App.SmartDatabse.InsertData)
                {
                    // App.ItemContact is the object OnClick passed in as Param, so this marks that
                    // row.
                    App.ItemContact.IsAdded = true;
                    NotifyDataSetChanged();
                    Toast.MakeText(CurrentContext, "Record Has Been Added.", ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(CurrentContext, "Not Able To Save Data. Contact Support.", ToastLength.Long).Show();
                }
            }
            else
            {
                Toast.MakeText(CurrentContext, "Record Has Already Been Added.", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Removes the row by its ID and then closes the whole activity rather than redrawing the
        /// list.
        /// </summary>
        public void DeleteContact(ContactItemParam Param) {

            string StrQuery = "DELETE FROM EXCEPTIONCONTACTS WHERE ID = " + Param.ConId.ToString();

            App.SmartDatabse.Sqldb.ExecSQL(StrQuery);

            Toast.MakeText(CurrentContext, "Record Has Been Deleted.", ToastLength.Long).Show();
            App.ItemContact.IsAdded = false;
            NotifyDataSetChanged();
            CurrentContext.Finish();

        }

        public void UpdateContact(ContactItemParam Param)
        {
            string StrQuery = "UPDATE EXCEPTIONCONTACTS SET FLAG = 0 WHERE ID = " + Param.ConId.ToString();

            App.SmartDatabse.Sqldb.ExecSQL(StrQuery);

            Toast.MakeText(CurrentContext, "Record Has Been Updated.", ToastLength.Long).Show();
            CurrentContext.Finish();
        }

        /// <summary>
        /// Builds a fresh dialog on each call and rebinds every dialog field, so those fields refer
        /// to the latest dialog. Listeners are attached before DisplayData, so its radio changes
        /// already pass through OnCheckedChanged.
        /// </summary>
        public void ShowExceptionDialog(int ExeptionType) {

            var viewGroup = CurrentContext.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            // The content view is passed only so the layout gets its layout params; false keeps it
            // unattached, as the dialog becomes its parent.
            var dialogView = LayoutInflater.From(CurrentContext).Inflate(Resource.Layout.AddContact, viewGroup, false);

            var builder = new AlertDialog.Builder(CurrentContext);
            builder.SetView(dialogView);

            TxtName = dialogView.FindViewById<TextView>(Resource.Id.ConName);
            TxtMobile = dialogView.FindViewById<TextView>(Resource.Id.ConNumber);
            ContactProfile = dialogView.FindViewById<ImageView>(Resource.Id.ContactImg);
            IncomingOnly = dialogView.FindViewById<RadioButton>(Resource.Id.IncomingOnly);
            OutgoingOnly = dialogView.FindViewById<RadioButton>(Resource.Id.OutgoingOnly);
            EveryType = dialogView.FindViewById<RadioButton>(Resource.Id.EveryCall);
            MsgForUser = dialogView.FindViewById<EditText>(Resource.Id.MsgTxt);
            
            BtnAddConfirm = dialogView.FindViewById<Button>(Resource.Id.BtnAddConfirm);
            BtnEditConfirm = dialogView.FindViewById<Button>(Resource.Id.BtnSaveConfirm);
            BtnImport = dialogView.FindViewById<Button>(Resource.Id.BtnImport);

            Imm = (InputMethodManager)CurrentContext.GetSystemService(Context.InputMethodService);

            BtnAddConfirm.SetOnClickListener(this);
            
            BtnEditConfirm.SetOnClickListener(this);

            BtnImport.SetOnClickListener(this);

            IncomingOnly.SetOnCheckedChangeListener(this);
            OutgoingOnly.SetOnCheckedChangeListener(this);
            EveryType.SetOnCheckedChangeListener(this);

            DisplayData();
            AlertDialog = builder.Create();
            AlertDialog.Show();
        }

        public void DisplayData() {
            // Reads App.ItemContact, so OnClick must set it first.
            Param = App.ItemContact;
            TxtName.Text = Param.Name;
            TxtMobile.Text = Param.Phone;
            var reqOptions = new RequestOptions();
            reqOptions.CircleCrop();

            reqOptions.Apply(RequestOptions.SkipMemoryCacheOf(true));
            reqOptions.Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.None));
            reqOptions.Apply(RequestOptions.SignatureOf(new ObjectKey(DateTime.Now.Millisecond)));


            if (!string.IsNullOrEmpty(Param.PhotoUri))
                Glide.With(CurrentContext).Load(Param.PhotoUri).Apply(reqOptions).Into(ContactProfile);
            else
                Glide.With(CurrentContext).Load(Resource.Drawable.account).Apply(reqOptions).Into(ContactProfile);

            // Existing entries show Save, which updates by ConId; new ones show Add, which
            // inserts.
            if (Param.IsExisting == true)
            {
                BtnEditConfirm.Visibility = ViewStates.Visible;
                BtnAddConfirm.Visibility = ViewStates.Gone;

                // A CallTypeFlag other than Incoming, Outgoing or Both leaves every radio unchecked
                // and keeps the previous CallTypeAllowed.
                if (Param.CallTypeFlag == (int)App.Preference.CallType.Incoming)
                {
                    CallTypeAllowed = (int)App.Preference.CallType.Incoming;
                    IncomingOnly.Checked = true;
                    OutgoingOnly.Checked = false;
                    EveryType.Checked = false;
                }

                else if (Param.CallTypeFlag == (int)App.Preference.CallType.Outgoing)
                {
                    CallTypeAllowed = (int)App.Preference.CallType.Outgoing;
                    OutgoingOnly.Checked = true;
                    IncomingOnly.Checked = false;
                    EveryType.Checked = false;
                }

                else if (Param.CallTypeFlag == (int)App.Preference.CallType.Both)
                {
                    CallTypeAllowed = (int)App.Preference.CallType.Both;
                    EveryType.Checked = true;
                    OutgoingOnly.Checked = false;
                    IncomingOnly.Checked = false;
                }

                MsgForUser.Text = Param.CustomMessage;
                // Places the cursor after the saved message; CustomMessage must be non-null here.
                MsgForUser.SetSelection(Param.CustomMessage.Length);


            }
            else
                CallTypeAllowed = (int)App.Preference.CallType.Incoming;
        }

        /// <summary>
        /// Dialog save: stores Param with the chosen call direction and message under the current
        /// App.ExceptionType.
        /// </summary>
        public void AddContactToType()
        {
            App.InsertQuery = "SELECT * FROM EXCEPTIONCONTACTS WHERE CONTACTNUMBER = '" + Param.Phone?.Replace("'", "''") + "' AND EXCEPTIONTYPE = " + App.ExceptionType.ToString();
            if (!App.SmartDatabse.IsValueExisted)
            {
                // The message goes through App.Escape, while the other text fields use quote
                // doubling.
                App.InsertQuery = "INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME,CONTACTNUMBER,CONTACTPHOTO,EXCEPTIONTYPE,CALLTYPEFLAG,CUSMESSAGE,FLAG) VALUES('" + Param.Name?.Replace("'", "''") + "', '" + Param.Phone?.Replace("'", "''") + "','" + Param.PhotoUri?.Replace("'", "''") + "'," + App.ExceptionType.ToString() + "," + CallTypeAllowed.ToString() + ",'" + App.Escape(MsgForUser.Text) + "', 0)";
                if (App.SmartDatabse.InsertData)
                {
                    Param.IsAdded = true;
                    NotifyDataSetChanged();
                    Toast.MakeText(CurrentContext, "Record Has Been Added.", ToastLength.Long).Show();
                    AlertDialog.Dismiss();
                }
                else
                {
                    // On failure the dialog stays open, so the entry can be tried again.
                    Toast.MakeText(CurrentContext, "Not Able To Save Data. Contact Support.", ToastLength.Long).Show();
                }
            }
            else
            {
                // A number already in this list is still marked added and the dialog closes, so
                // the row matches what is stored.
                Param.IsAdded = true;
                NotifyDataSetChanged();
                Toast.MakeText(CurrentContext, "This Record Has Already Been Added.", ToastLength.Long).Show();
                AlertDialog.Dismiss();
            }
        }

        public void EditContactToType()
        {
            // Only call direction and message change; name, number and list type keep their stored
            // values.
            string StrQuery = "UPDATE EXCEPTIONCONTACTS SET CALLTYPEFLAG = " + CallTypeAllowed.ToString() + ", CUSMESSAGE = '" + App.Escape(MsgForUser.Text) + "' WHERE ID = " + Param.ConId.ToString();

            App.SmartDatabse.Sqldb.ExecSQL(StrQuery);

            Toast.MakeText(CurrentContext, "Contact Has Been Updated.", ToastLength.Long).Show();
            AlertDialog.Dismiss();
        }

        /// <summary>
        /// Only a button becoming checked does anything: it records its direction and unchecks the
        /// other two, whose own uncheck events then fall through. For example, checking Outgoing
        /// sets CallTypeAllowed to Outgoing and clears Incoming and Both, so exactly one stays
        /// checked.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            if (buttonView == IncomingOnly)
            {
                if (IncomingOnly.Checked)
                {
                    CallTypeAllowed = (int)App.Preference.CallType.Incoming;
                    OutgoingOnly.Checked = false;
                    EveryType.Checked = false;
                }
            }
            else if (buttonView == OutgoingOnly)
            {
                if (OutgoingOnly.Checked)
                {
                    CallTypeAllowed = (int)App.Preference.CallType.Outgoing;
                    IncomingOnly.Checked = false;
                    EveryType.Checked = false;
                }
            }


            else if (buttonView == EveryType)
            {
                if (EveryType.Checked)
                {
                    CallTypeAllowed = (int)App.Preference.CallType.Both;
                    OutgoingOnly.Checked = false;
                    IncomingOnly.Checked = false;
                }
            }
        }


        #endregion Methods

        #region Subclass Classes


        /// <summary>
        /// Extends Java.Lang.Object so it can be stored in a view's Tag.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public TextView ContactName;
            public TextView ContactNumber;
            public Button AddToPreference;
            public Button ManagePreference;
            public Button DeletePreference;
            public ImageView ProfilePic;
            public ContactItemParam CommonData;
            public Bitmap Bmp;
            public View DividerView;
        }

        #endregion Subclass Classes

        /// <summary>
        /// Rebuilds ContactList from TempListContact: an item matches when its lowercased name
        /// contains SearchText or its phone contains it as typed. An empty query matches every item
        /// and restores the full list; "98" keeps any name or number containing 98.
        /// </summary>
        public void Filter(string SearchText, List<ContactItemParam> ListContact) {

            if (SearchText == null)
                return;
            // An empty TempListContact is first refilled from the caller's list, so the search has
            // a source to run against.
            if(TempListContact.Count == 0)
                TempListContact.AddRange(ListContact);

            ContactList.Clear();
            foreach (var item in TempListContact)
            {
                // SearchText must already be lowercased, as the caller does, for the name match to
                // ignore case.
                if (item.Name.ToLower().Contains(SearchText))
                {
                    ContactList.Add(item);
                }

                else if (item.Phone.Contains(SearchText))
                {
                    ContactList.Add(item);
                }
            }

            NotifyDataSetChanged();

            

        }


    }
}
