/*
 * Lets the user name a new contact group and collect its mobile numbers from the contact picker or
 * from the clipboard. It then writes the group and its numbers to the app's SQLite tables.
 * ContactItemParamList is the one shared store, and each import or paste replaces it, so only the
 * latest source is saved. Saving needs a name and at least one number, and rejects a name already
 * in the database. It inserts the group row first and uses the returned row id as the link for
 * every number row, then closes the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Widget;
using Smart_SMS.ContactDisplay;
using Smart_SMS.HelperClass;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Views;
using Android.Content.Res;


namespace Smart_SMS.Messages.GroupContact
{
    /// <summary>
    /// AdjustResize lets the layout shrink above the soft keyboard, and StateHidden keeps the
    /// keyboard closed when the screen opens.
    /// </summary>
    [Activity(Label = "Create Group", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class CreateGroupActivity : AppCompatActivity, View.IOnClickListener
    {
        public List<ContactItemParam> ContactItemParamList;
        public Button ImportContact, PasteContact;
        public EditText GroupNameText;
        public LinearLayout SaveGroupMow;
        #region Page Created
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CreateGroup);
            // Shows the up arrow, which OnOptionsItemSelected handles by closing the activity.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            ImportContact = FindViewById<Button>(Resource.Id.ImportContact);
            PasteContact = FindViewById<Button>(Resource.Id.PasteContact);
            GroupNameText = FindViewById<EditText>(Resource.Id.GroupNameText);
            SaveGroupMow = FindViewById<LinearLayout>(Resource.Id.SaveGroupMow);

            // Set On Click Listener
            ImportContact.SetOnClickListener(this);
            PasteContact.SetOnClickListener(this);
            SaveGroupMow.SetOnClickListener(this);

            // Intialize
            ContactItemParamList = new List<ContactItemParam>();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
        #endregion

        #region Import Click Region
        // On Click
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.ImportContact:
                    // Import Contact
                    App.IsMultiColumnPicker = true;
                    App.ResultType = 3;
                    App.ContactList = new List<ContactItemParam>();
                    StartActivityForResult(typeof(NewDisplayContact), 1001);
                    break;
                case Resource.Id.PasteContact:
                    // Paste Contact
                    // Get Source
                    PasteContacts();
                    break;
                case Resource.Id.SaveGroupMow:
                    // Save Group And Return
                    string GroupName = GroupNameText.Text;
                    // The checks run in order: a missing name puts an error on the field, and only
                    // a named group with no numbers gets the toast.
                    if (string.IsNullOrEmpty(GroupName))
                        GroupNameText.Error = "Group Name Should Not Be Empty.";
                    else if (ContactItemParamList.Count == 0)
                        Toast.MakeText(this, "You Need To Enter Minimum One Mobile Number.", ToastLength.Short).Show();
                    else
                        CreateGroup(GroupName, ContactItemParamList);
                    break;
            }
        }

        public void CreateGroup(string GroupName, List<ContactItemParam> ContactList)
        {
            // Clears any earlier empty-name error, since a name is present by now.
            GroupNameText.Error = null;
            // A duplicate name stops here, before anything is inserted.
            if (App.SmartDatabse.IsGroupNameExist(GroupName))
            {
                Toast.MakeText(this, "This Group Already Exist.", ToastLength.Short).Show();
                return;
            }

            // All Set Ready
            ContentValues values = new ContentValues();
            values.Put("GROUPNAME", GroupName);
            // Insert returns the new row id, or -1 on failure. That id becomes GROUPID on each
            // number row below.
            long groupId = App.SmartDatabse.Sqldb.Insert("CONTACTGROUP", null, values);

            // Each number gets its own CONTACTGROUPNUMBERS row with no duplicate check, so a
            // number pasted twice is stored twice.
            foreach (var item in ContactList)
            {
                ContentValues data = new ContentValues();
                data.Put("GROUPID", groupId);
                data.Put("MOBILENUMBER", item.Phone);
                data.Put("FLAG", 1);
                App.SmartDatabse.Sqldb.Insert("CONTACTGROUPNUMBERS", null, data);
            }
            Toast.MakeText(this, $"'{GroupName}' Has Been Created Successfully.", ToastLength.Short).Show();
            // Closes without SetResult, so the caller receives the default canceled result.
            Finish();
        }

        /// <summary>
        /// Parses the clipboard into phone numbers, one per line, or separated by commas on a single
        /// line. Blank lines and entries that are non-numeric or shorter than 10 characters are
        /// skipped silently.
        /// </summary>
        public void PasteContacts()
        {

            try
            {
                ClipboardManager clipboard = (ClipboardManager)GetSystemService(ClipboardService);
                // Starting a fresh list means a paste drops numbers from an earlier import or
                // paste, even when no valid entry is found.
                ContactItemParamList = new List<ContactItemParam>();
                var pasteData = clipboard.Text;
                if (!string.IsNullOrEmpty(pasteData))
                {
                    // Removing carriage returns first stops Windows-style line endings from
                    // leaving a stray character on each entry.
                    string[] data = pasteData.Replace("\r", "").Split("\n");
                    // Several lines are read one number a line; a single line is split at commas below.
                    if (data.Length > 1)
                    {
                        foreach (string Sitem in data)
                        {
                            if (string.IsNullOrEmpty(Sitem))
                                continue;
                            // Whitespace and plus signs are stripped before the checks. For
                            // example, " +12 34567 89012" becomes "123456789012", 12 characters,
                            // which parses and is kept. "12345" fails the length check.
                            string SingleItem = Regex.Replace(Sitem, @"\s+", "");
                            SingleItem = SingleItem.Replace("+", "");
                            // Check Its minimum Length
                            if (SingleItem.Length < 10)
                                continue;
                            // Entries with dashes or brackets, such as "(123)456-7890" after
                            // stripping, fail this parse and are skipped rather than cleaned.
                            if (!double.TryParse(SingleItem, out _))
                                continue;

                            // All Ok, Then Add To List
                            ContactItemParam SingleContactParam = new ContactItemParam()
                            {
                                Phone = App.CorrectNumber(SingleItem)
                            };

                            ContactItemParamList.Add(SingleContactParam);
                        }
                    }
                    else
                    {
                        // With one line, commas separate the numbers. A line without commas yields
                        // a single entry, checked the same way.
                        data = pasteData.Replace("\r", "").Split(",");
                        if (data.Length > 0)
                        {
                            foreach (string Sitem in data)
                            {
                                if (string.IsNullOrEmpty(Sitem))
                                    continue;
                                string SingleItem = Regex.Replace(Sitem, @"\s+", "");
                                SingleItem = SingleItem.Replace("+", "");
                                // Check Its minimum Length
                                if (SingleItem.Length < 10)
                                    continue;
                                if (!double.TryParse(SingleItem, out _))
                                    continue;

                                // All Ok, Then Add To List
                                ContactItemParam SingleContactParam = new ContactItemParam()
                                {
                                    Phone = App.CorrectNumber(SingleItem)
                                };

                                ContactItemParamList.Add(SingleContactParam);
                            }
                        }
                        else
                            Toast.MakeText(this, "Not A Valid Source For Mobile No.", ToastLength.Short).Show();
                    }
                }
                else
                    Toast.MakeText(this, "Nothing To Paste Yet. Copy Mobile No. First.", ToastLength.Short).Show();

                // If text was present but every entry was rejected, no message appears.
                if (ContactItemParamList.Count > 0)
                    Toast.MakeText(this, $"{ContactItemParamList.Count} Mobile Numbers Has Been Added.", ToastLength.Short).Show();
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing is shown as a toast, and the list keeps
                // whatever was added so far.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

            }

        }
        #endregion

        #region All Activity Over Ride Option
        // Set On Item Selected
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes the screen, and the base call still runs afterwards.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region Result Functions
        // On Activity Result
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only the picker's result is used, and only with Result.Ok and data. A canceled pick
            // keeps the current list.
            if (requestCode == 1001)
            {
                if (resultCode == Result.Ok)
                {
                    if (data != null)
                    {
                        // Picked numbers are stored as returned, without the whitespace, length,
                        // parse or CorrectNumber steps that a paste goes through.
                        IList<string> Selected = data.GetStringArrayListExtra("SelectedContacts");
                        ContactItemParamList = new List<ContactItemParam>();
                        foreach (string ContactItem in Selected)
                        {
                            ContactItemParam SingleContactParam = new ContactItemParam()
                            {
                                Phone = ContactItem
                            };
                            ContactItemParamList.Add(SingleContactParam);
                        }
                        Toast.MakeText(this, $"{ContactItemParamList.Count} Mobile Numbers Has Been Added.", ToastLength.Short).Show();
                    }
                }
            }
        }

        #endregion





    }
}
