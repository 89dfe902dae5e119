/*
 * Shows the phone's contacts in a searchable, animated list from which entries are added to the
 * app's exception lists or, in multi-picker mode, collected into App.BulkItemContact. OnCreate
 * fills the list from the App.ContactList cache, or from the phone through ReloadContacts when the
 * cache is empty, and hands it to ContactItemAdapter, which carries out the per-row actions. The
 * search view made in OnCreateOptionsMenu passes typed text to the adapter's Filter. The floating
 * button opens the system new-contact screen; its result reloads the list, while other results go
 * to the adapter's message-picker handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Net;
using Android.OS;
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
using SearchView = Android.Support.V7.Widget.SearchView;

using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Smart_SMS.Messages;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Com.Nhaarman.Listviewanimations.Swinginadapters.Prepared;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;


namespace Smart_SMS.ContactDisplay
{
    /// <summary>
    /// Screen hosting the contact list; it also listens to the floating add-contact button itself.
    /// </summary>
    [Activity(Label = "Add Contact")]
    public class DisplayContact : AppCompatActivity, View.IOnClickListener
    {
        #region Variables

        ContactItemAdapter ConAdapter;
        SwingBottomInAnimationAdapter AnimAdapt;

        ListView ContactListView;
        List<ContactItemParam> ConList;

        SearchView SearchView;

        FloatingActionButton NewContact;

        /// <summary>
        /// Request code that tells the new-contact result apart from the adapter's message picker,
        /// which uses 1000.
        /// </summary>
        const int ContactRequest = 1002;

        InputMethodManager Input;
     
        #endregion Variable
        #region Event Method



        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.DisplayContact);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            ContactListView = FindViewById<ListView>(Resource.Id.ContactList);
            NewContact = FindViewById<FloatingActionButton>(Resource.Id.AddCon);
            Input = (InputMethodManager)GetSystemService(Context.InputMethodService);



            // With a null cache the null-conditional gives null, and null > 0 is false, so both a
            // null and an empty cache take the reload path.
            if (App.ContactList?.Count > 0)
            {

                ConList = App.ContactList;
                // ContactItemParam does not override Equals, so Distinct drops only repeated
                // references to the same object, not two entries with equal fields.
                ConList = ConList.Distinct().ToList();
                ConList = ConList.OrderBy(x => x.Name).ToList();
                // These are the cached objects themselves, so this also clears marks left by an
                // earlier visit and every row offers Add again.
                ConList.ForEach(Con => Con.IsAdded = false);
                ConAdapter = new ContactItemAdapter(this, ConList);
                // The animation adapter wraps ContactItemAdapter and is given the list view it
                // animates.
                AnimAdapt = new SwingBottomInAnimationAdapter(ConAdapter) { AbsListView = ContactListView};
                ContactListView.Adapter = AnimAdapt;
            }
            else
                ReloadContacts();

                NewContact.SetOnClickListener(this);
            


        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {                
                // SearchView is set only in OnCreateOptionsMenu, so this relies on the menu having
                // been created.
                Input.HideSoftInputFromWindow(SearchView.WindowToken, HideSoftInputFlags.None);
                Finish();
            }

            else if(item.ItemId == Resource.Id.AddMul)
            {
                if (App.IsMultiColumnPicker)
                {
                    Input.HideSoftInputFromWindow(SearchView.WindowToken, HideSoftInputFlags.None);
                    // In multi-picker mode the screen closes only when at least one contact has
                    // been collected.
                    if (App.BulkItemContact.Count == 0)
                        Toast.MakeText(this, "Add Atleast One Number." , ToastLength.Short).Show();
                    else
                        Finish();
                }               
            }

            // The base handler runs for every item, including after Finish.
            return base.OnOptionsItemSelected(item);
        }

        void ReloadContacts() {

            // Reloads every contact from the phone and replaces the cache. The existing adapter
            // is handed copies of the new list before the notify, as it keeps its own lists.
            App.GetContactList(this, out ConList);
            ConList = ConList.OrderBy(x => x.Name).ToList();
            App.ContactList = ConList;
            if (ConAdapter != null)
            {
                ConAdapter.ContactList = new List<ContactItemParam>(ConList);
                ConAdapter.TempListContact = new List<ContactItemParam>(ConList);
                ConAdapter.NotifyWhenDataSetChanged();
            }
            else
            {
                // A new adapter keeps ConList itself as ContactList, so Filter rewrites this list
                // in place, while the adapter's TempListContact is a separate full copy.
                ConAdapter = new ContactItemAdapter(this, ConList);

                AnimAdapt = new SwingBottomInAnimationAdapter(ConAdapter) { AbsListView = ContactListView };
                ContactListView.Adapter = AnimAdapt;
            }
        }
        #endregion 
        #region Override Method


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Both menu resources must contain action_search, since FindItem below relies on it.
            if (App.IsMultiColumnPicker)
                MenuInflater.Inflate(Resource.Menu.ListQueryofMultiPicker, menu);
            else
                MenuInflater.Inflate(Resource.Menu.ListQuery, menu);

            IMenuItem item = menu.FindItem(Resource.Id.action_search);

            var view = item.ActionView;
            SearchView = view.JavaCast<SearchView>();

            // Int32.MaxValue lets the search field widen to all the room the toolbar has.
            SearchView.MaxWidth = Int32.MaxValue;
            SearchView.QueryTextChange += (s, e) =>
            {

                // The text is lowercased because Filter matches it against lowercased names; the
                // same lowered text is used for the phone match.
                ConAdapter.Filter(e.NewText.ToLower(), ConList);
            };

            return base.OnCreateOptionsMenu(menu);
        }

        

        public void OnClick(View v)
        {

           


            switch (v.Id)
            {
               
                   case Resource.Id.AddCon:

                    Intent NewCon = new Intent(Intent.ActionInsert, Android.Provider.ContactsContract.Contacts.ContentUri);
                    // The result returns to OnActivityResult under ContactRequest.
                    StartActivityForResult(NewCon, ContactRequest);



                    break;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only this screen's own request is handled here; any other request code is forwarded
            // to ContactItemAdapter's static handler for the message picker.
            if(requestCode == ContactRequest)
            {
                if(resultCode == Result.Ok)
                {
                    string contactName = null;
                    string contactID = null;
                    string contactNumber = null;

                    // data.Data is the new contact's URI and is read only after Result.Ok.
                    ICursor cursor = ContentResolver.Query(data.Data, null, null, null, null);

                    if ((cursor != null) && cursor.MoveToFirst())
                    {
                        contactName = cursor.GetString(cursor.GetColumnIndex(Android.Provider.ContactsContract.Contacts.InterfaceConsts.DisplayName));
                        contactID = cursor.GetString(cursor.GetColumnIndex(Android.Provider.ContactsContract.Contacts.InterfaceConsts.Id));
                        // The number is not a column of the contact row; it is read from the contact's phone rows.
                        var phones = ContentResolver.Query(Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri, new[] { Android.Provider.ContactsContract.CommonDataKinds.Phone.Number }, Android.Provider.ContactsContract.Data.InterfaceConsts.ContactId + " = ?", new[] { contactID }, null);
                        // Only the first phone row is used, after passing through
                        // App.CorrectNumber; a contact without a phone row keeps a null number.
                        if (phones.MoveToFirst())
                            contactNumber = App.CorrectNumber(phones.GetString(0));
                        phones.Close();




                    }
                    cursor.Close();
                }

                // Runs for every result code, cancel included, so the list is re-read from the
                // phone each time the insert screen returns.
                ReloadContacts();

                


            }
            else
                ContactItemAdapter.OnActivityResult(requestCode, resultCode, data);

        }

  

        #endregion Override Method
        #region Methods

        

        #endregion Methods
    }
}
