/*
 * Settings screen for the white-listed or black-listed contact list: it shows one of two card
 * sections according to App.ExceptionType, shows the current App.SmartDatabse.HeadCount in that
 * section's counter, and sends the add and manage buttons to other activities. OnCreate picks the
 * visible card and attaches this activity as the click listener. OnResume refreshes the count each
 * time the screen comes back to the front.
 */
using Android.OS;
using Android.Widget;
using Android.App;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Runtime;

namespace Smart_SMS.ContactDisplay
{
	[Activity (Label ="Caller Settings")]
	public class CallerSettings : Android.Support.V7.App.AppCompatActivity, View.IOnClickListener
	{
		#region DECLARATION

		CardView TypeTwo;
		CardView TypeThree;

		TextView TypeTwoCount;
		TextView TypeThreeCount;

		Button BtnAddTypeTwo;
		Button BtnManageTypeTwo;

		Button BtnAddTypeThree;
		Button BtnManageTypeThree;

		#endregion

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.CALLER_SETTINGS);

			SupportActionBar.SetDisplayHomeAsUpEnabled (true);

			#region CONTROL FETCH

			TypeTwo = FindViewById<CardView> (Resource.Id.typeTwo_layout);
			TypeThree = FindViewById<CardView> (Resource.Id.typeThree_layout);

			BtnAddTypeTwo = FindViewById<Button> (Resource.Id.btn_add_type2);
			BtnManageTypeTwo = FindViewById<Button> (Resource.Id.btn_manage_type2);

			BtnAddTypeThree = FindViewById<Button> (Resource.Id.btn_add_type3);
			BtnManageTypeThree = FindViewById<Button> (Resource.Id.btn_manage_type3);

			TypeTwoCount = FindViewById<TextView> (Resource.Id.count_type_two);
			TypeThreeCount = FindViewById<TextView> (Resource.Id.count_type3);

			#endregion

			#region CHOOSE LAYOUT

			// When App.ExceptionType matches neither value, both cards keep the visibility set in
			// the layout.
			if (App.ExceptionType == (int)Activities.ExceptionType.WhiteListed) {
				TypeTwo.Visibility = ViewStates.Visible;
				TypeThree.Visibility = ViewStates.Gone;

			} 
			else if (App.ExceptionType == (int)Activities.ExceptionType.BlackListed) {
				
				TypeThree.Visibility = ViewStates.Visible;
				TypeTwo.Visibility = ViewStates.Gone;
			} 

			#endregion

			BtnAddTypeTwo.SetOnClickListener (this);
			BtnManageTypeTwo.SetOnClickListener (this);

			BtnAddTypeThree.SetOnClickListener (this);
			BtnManageTypeThree.SetOnClickListener (this);
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			// This runs on every resume, not once in OnCreate, so the count reflects contacts
			// added or removed in DisplayContact or ManageContact after returning here.
			GetHeadCount (App.ExceptionType);
		}
			
		void GetHeadCount(int Type)
		{
			// Every type other than WhiteListed writes its count into the type-three counter.
			if (Type == (int)Activities.ExceptionType.WhiteListed)
				TypeTwoCount.Text = App.SmartDatabse.HeadCount.ToString ();
			else
				TypeThreeCount.Text = App.SmartDatabse.HeadCount.ToString ();
		}

		public override bool OnOptionsItemSelected(IMenuItem item) {
			// Home is the action-bar up arrow enabled in OnCreate, and finishing closes this
			// screen.
			if (item.ItemId == Android.Resource.Id.Home) {
				Finish();
			}
			return base.OnOptionsItemSelected(item);
		}

			

		public void OnClick (View v)
		{
			switch (v.Id) {
				case Resource.Id.btn_add_type2:
				case Resource.Id.btn_add_type3:
					// Both add buttons share one path, and the shared App.IsMultiColumnPicker flag
					// is reset to false before DisplayContact starts.
					App.IsMultiColumnPicker = false;
					StartActivity (typeof(DisplayContact));
					break;
				case Resource.Id.btn_manage_type2:
				case Resource.Id.btn_manage_type3:
					// Manage opens only when HeadCount is above zero; at zero a short toast is
					// shown and no activity starts.
					if (App.SmartDatabse.HeadCount > 0)
						StartActivity (typeof(ManageContact));
					else
						Toast.MakeText (this, "Nothing To Manage. Add Some Contacts First.", ToastLength.Short).Show ();
					break;
			}
		}
	}	
}
