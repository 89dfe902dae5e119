/*
 * Confirmation screen for adding a picked contact to the current exception list or for editing an
 * entry already in it. The contact comes from the shared App.ItemContact, and the screen shows its
 * name, phone number and optional photo. Three radio buttons choose the call type and are kept
 * mutually exclusive by hand, alongside a custom message box. Add checks EXCEPTIONCONTACTS for the
 * same number and exception type before inserting, while Edit updates the row by its id. Import
 * opens MessageTemplete, and OnResume copies any App.SelectedMessage back into the message box.
 */
using System;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Provider;
using Android.Database;
using Android.Views.InputMethods;
using Android.Content;
using Android.Graphics;
using Java.IO;
using System.IO;
using Android.Util;
using Android.Runtime;

namespace Smart_SMS.ContactDisplay
{
	[Activity (Label = "Confirm Contact")]			
	public class ConfirmException : Android.Support.V7.App.AppCompatActivity, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener
	{
		#region DECLARATION

		ImageView ContactProfile;

		TextView TxtName;
		TextView TxtMobile;

		RadioButton IncomingOnly;
		RadioButton OutgoingOnly;
		RadioButton EveryType;

		EditText MsgForUser;

		Button BtnAddConfirm;
		Button BtnEditConfirm;
		Button BtnImport;

		InputMethodManager imm;
		/// <summary>
		/// Call type saved with the contact; it starts at 1 and is changed by OnCheckedChanged, or
		/// by DisplayData for an existing entry.
		/// </summary>
		int CallTypeAllowed = 1;

		/// <summary>
		/// Contact being confirmed, taken from App.ItemContact in DisplayData.
		/// </summary>
		ContactItemParam Param;
		#endregion

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.CONFIRM_EXCEPTION);

			SupportActionBar.SetDisplayHomeAsUpEnabled (true);

			#region CONTROL FETCH

			TxtName = FindViewById<TextView> (Resource.Id.confirm_display_name);
			TxtMobile = FindViewById<TextView> (Resource.Id.confirm_display_mobile);

			ContactProfile = FindViewById<ImageView> (Resource.Id.display_contact_photo);

			IncomingOnly = FindViewById<RadioButton> (Resource.Id.type_incoming);
			OutgoingOnly = FindViewById<RadioButton> (Resource.Id.type_outgoing);
			EveryType = FindViewById<RadioButton> (Resource.Id.type_bothway);

			MsgForUser = FindViewById<EditText> (Resource.Id.custom_sms_msg);

			BtnAddConfirm = FindViewById<Button> (Resource.Id.add_type_confirm);
			BtnEditConfirm = FindViewById<Button> (Resource.Id.edit_type_confirm);

			BtnImport = FindViewById<Button> (Resource.Id.import_type_message);

			imm = (InputMethodManager)GetSystemService (Context.InputMethodService);

			BtnAddConfirm.SetOnClickListener (this);
			BtnEditConfirm.SetOnClickListener (this);
			BtnImport.SetOnClickListener (this);

			IncomingOnly.SetOnCheckedChangeListener (this);
			OutgoingOnly.SetOnCheckedChangeListener (this);
			EveryType.SetOnCheckedChangeListener (this);

			#endregion

			// Runs after the check listeners are attached, so setting Checked for an existing
			// entry also passes through OnCheckedChanged.
			DisplayData ();
		}

		public override bool OnOptionsItemSelected(IMenuItem item) {
			if (item.ItemId == Android.Resource.Id.Home) {
				Finish();
			}
			return base.OnOptionsItemSelected(item);
		}

		void DisplayData()
		{
			Param = App.ItemContact;

			TxtName.Text = Param.Name;
			TxtMobile.Text = Param.Phone;

			// The photo is opened and decoded only when a URI is stored; otherwise the layout's
			// own image stays.
			if (!string.IsNullOrEmpty (Param.PhotoUri)) {
				Stream imageStream = ContentResolver.OpenInputStream (Android.Net.Uri.Parse (Param.PhotoUri));

				Bitmap bitmap = BitmapFactory.DecodeStream (imageStream);
				ContactProfile.SetImageBitmap (bitmap);
			}

			// An existing entry swaps the Add button for Edit and preloads its stored call type
			// and message; a new contact keeps the defaults.
			if (Param.IsExisting) {
				BtnEditConfirm.Visibility = ViewStates.Visible;
				BtnAddConfirm.Visibility = ViewStates.Gone;

				if (Param.CallTypeFlag == (int)App.Preference.CallType.Incoming) {
					CallTypeAllowed = (int)App.Preference.CallType.Incoming;
					IncomingOnly.Checked = true;
					OutgoingOnly.Checked = false;
					EveryType.Checked = false;
				} else if (Param.CallTypeFlag == (int)App.Preference.CallType.Outgoing) {
					CallTypeAllowed = (int)App.Preference.CallType.Outgoing;
					OutgoingOnly.Checked = true;
					IncomingOnly.Checked = false;
					EveryType.Checked = false;
				} 
				else if (Param.CallTypeFlag == (int)App.Preference.CallType.Both) {
					CallTypeAllowed = (int)App.Preference.CallType.Outgoing;
					EveryType.Checked = true;
					OutgoingOnly.Checked = false;
					IncomingOnly.Checked = false;
				}


				MsgForUser.Text = Param.CustomMessage;
				// Puts the cursor after the last character of the loaded message.
				MsgForUser.SetSelection (Param.CustomMessage.Length);
			}
		}

		#region ON CLICK

		public void OnClick(View v)
		{
			switch (v.Id) {
				case Resource.Id.add_type_confirm:
					AddContactToType ();
					// The keyboard is hidden after the add attempt in every case, including when
					// AddContactToType has already called Finish.
					imm.HideSoftInputFromWindow (MsgForUser.WindowToken, HideSoftInputFlags.None);
					break;
				case Resource.Id.edit_type_confirm:
					EditContactToType ();
					break;
				case Resource.Id.import_type_message:
					StartActivity (typeof(Messages.MessageTemplete));
					break;
			}
		}

		#endregion

		#region ON CHECK

		/// <summary>
		/// When one option becomes checked, its call type is stored and the other two are
		/// unchecked. Each uncheck calls this method again, but the Checked tests are false for
		/// those buttons, so nothing more changes and there is no loop.
		/// </summary>
		public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
		{
			if (buttonView == IncomingOnly) {

				if (IncomingOnly.Checked) {
					CallTypeAllowed = (int)App.Preference.CallType.Incoming;
					OutgoingOnly.Checked = false;
					EveryType.Checked = false;
				}
			}
			else if (buttonView == OutgoingOnly) {

				if (OutgoingOnly.Checked) {
					CallTypeAllowed = (int)App.Preference.CallType.Outgoing;
					IncomingOnly.Checked = false;
					EveryType.Checked = false;
				}
			}
			else if (buttonView == EveryType) {

				if (EveryType.Checked) {
					CallTypeAllowed = (int)App.Preference.CallType.Both;
					OutgoingOnly.Checked = false;
					IncomingOnly.Checked = false;
				}
			}
		}

		#endregion

		#region CLICK METHODS

		void AddContactToType()
		{
			// The duplicate check and the insert both go through the shared App.InsertQuery field.
			// Each statement is assigned before IsValueExisted or InsertData is read, so this
			// order must be kept.
			App.InsertQuery = string.Format ("SELECT * FROM EXCEPTIONCONTACTS WHERE CONTACTNUMBER = '{0}' AND EXCEPTIONTYPE = {1}",
				App.Escape(Param.Phone), App.ExceptionType);

			if (!App.SmartDatabse.IsValueExisted) {
				// New rows get FLAG 0. Text values are passed through App.Escape before being
				// placed inside quotes.
				App.InsertQuery = "INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME,CONTACTNUMBER,CONTACTPHOTO,EXCEPTIONTYPE,CALLTYPEFLAG,CUSMESSAGE,FLAG) VALUES('"
				+ App.Escape(Param.Name) + "', '" + App.Escape(Param.Phone) + "','" + App.Escape(Param.PhotoUri) + "'," + App.ExceptionType.ToString() +  "," + CallTypeAllowed.ToString() + ",'" + App.Escape(MsgForUser.Text) + "',0)";

				if (App.SmartDatabse.InsertData) {
					Toast.MakeText (this, "Record Has Been Added.", ToastLength.Long).Show ();
					this.Finish ();
				} else
					Toast.MakeText (this, "Not Able To Save Data. Contact Support.", ToastLength.Long).Show ();
			} else {
				// A duplicate is handled like a success: the user is told and the screen closes
				// without inserting.
				Toast.MakeText (this, "This Record Has Already Been Added.", ToastLength.Long).Show ();
				this.Finish ();
			}
		}
		void EditContactToType()
		{
			// The row is matched by its stored id, and only the call type and message change. The
			// screen stays open after the update.
			string Sql = string.Format ("UPDATE EXCEPTIONCONTACTS SET CALLTYPEFLAG = {0}, CUSMESSAGE = '{1}' WHERE ID = {2}",
				CallTypeAllowed, App.Escape(MsgForUser.Text), Param.ConId);
			App.SmartDatabse.Sqldb.ExecSQL (Sql);

			Toast.MakeText (this, "Contact Has Been Updated.", ToastLength.Long).Show ();
		}


		#endregion

		#region CHECK SELECTED MESSAGE

		protected override void OnResume ()
		{
			base.OnResume ();

			// A template picked in MessageTemplete arrives through App.SelectedMessage. It is
			// cleared after use, so a later resume does not overwrite the user's edits.
			if (!string.IsNullOrEmpty (App.SelectedMessage)) {
				MsgForUser.Text = App.SelectedMessage;
				App.SelectedMessage = "";
			}
		}

		#endregion
	}
}
