// Stand-in for the phone's contacts editor: it answers an app's ACTION_INSERT of a contact that carries a phone number
// (Intents.Insert.Phone): the user saves it (under the name the intent gives, else the number) and the app gets Ok
// with the new contact's Uri. Without a number the editor stays on screen until Back (Canceled).
using Android.App;
using Android.Content;

namespace Android
{
    public static partial class Device
    {
        static OutsideAnswer AnswerContactsEditor(Intent intent)
        {
            string type = intent.Type ?? "";
            string data = intent.Data?.ToString() ?? "";
            if (intent.Action != Intent.ActionInsert || !(type.EndsWith("/contact") || type.EndsWith("/raw_contact")
                || data.StartsWith("content://com.android.contacts/")))
                return null;
            string number = intent.GetStringExtra(Android.Provider.ContactsContract.Intents.Insert.Phone);
            if (string.IsNullOrEmpty(number))
                return null;
            long id = AddContact(intent.GetStringExtra("name") ?? number, number);
            AddRecord("contact", "saved in the contacts editor: " + number);
            return new OutsideAnswer { ResultCode = Result.Ok, Data = new Intent().SetData(Android.Net.Uri.Parse("content://com.android.contacts/contacts/" + id)) };
        }

        /// <summary>Installs the editor; Context's static initialisation calls this once.</summary>
        internal static bool InstallContactsEditor()
        {
            OutsideApps.Add(AnswerContactsEditor);
            return true;
        }
    }
}
