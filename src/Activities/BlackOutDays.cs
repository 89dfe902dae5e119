/*
 * Shows the stored vacation (blackout) dates and lets the user add new ones through a date dialog.
 * OnCreate wires up the views and starts FetchData, an AsyncTask that reads
 * App.SmartDatabse.GetBlackOut on a background thread and then installs a new adapter, switching
 * between the list and the empty "caught up" layout. Tapping the FAB opens a dialog whose text
 * field launches a date picker when touched. Save inserts a row into BLACKOUT and reruns
 * FetchData. OnRecyclerScroll hides the FAB while the list scrolls toward its end and brings it
 * back when scrolling toward the start.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Smart_SMS.HelperClass;
using static evroren.smartsms.DatePickerFragment;

namespace Smart_SMS.Activities
{
    [Activity(Label = "Vacation Mode", Theme = "@style/AppTheme.NoActionBar")]
    public class BlackOutDays : AppCompatActivity, View.IOnClickListener, View.IOnTouchListener, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// Shown instead of the list whenever FetchData finds no rows.
        /// </summary>
        LinearLayout AllCaughtUp;
        SwipeRefreshLayout BlackOutListSwipeView;
        RecyclerView BlackOutListView;
        FloatingActionButton AddNewBlackOut;


        /// <summary>
        /// This field and SaveBlackOutDate are assigned only when the FAB dialog is built, so the
        /// save_issue case depends on that dialog having been opened first.
        /// </summary>
        EditText BlackOutDateText;
        Button SaveBlackOutDate;

        /// <summary>
        /// Used to hide the soft keyboard once the date picker has been opened from the text field.
        /// </summary>
        Android.Views.InputMethods.InputMethodManager Input;

        /// <summary>
        /// Kept so that the Save handler can dismiss the dialog after the insert.
        /// </summary>
        public Android.Support.V7.App.AlertDialog AlertDialog;
        public ProgressBar ProgressOverLay;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.lyt_black_out);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            ProgressOverLay = FindViewById<ProgressBar>(Resource.Id.updateProgress);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            AllCaughtUp = FindViewById<LinearLayout>(Resource.Id.caughtUpLayout);


            BlackOutListSwipeView = FindViewById<SwipeRefreshLayout>(Resource.Id.swiperefresh);
            BlackOutListSwipeView.SetOnRefreshListener(this);
            BlackOutListSwipeView.SetColorSchemeResources(Resource.Color.accent_color, global::Android.Resource.Color.HoloGreenDark,
                                                       global::Android.Resource.Color.HoloOrangeDark,
                                                       global::Android.Resource.Color.HoloBlueDark);

            AddNewBlackOut = FindViewById<FloatingActionButton>(Resource.Id.fab);
            BlackOutListView = FindViewById<RecyclerView>(Resource.Id.offerRecyclerView);
            BlackOutListView.SetLayoutManager(new LinearLayoutManager(this));
            BlackOutListView.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            // The listener gets the FAB itself so it can animate the button out and back in.
            BlackOutListView.AddOnScrollListener(new OnRecyclerScroll(AddNewBlackOut));

            Input = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            AddNewBlackOut.SetOnClickListener(this);
            // Initial load. The progress bar is passed so the overlay shows while the query runs.
            new FetchData(this, AllCaughtUp, BlackOutListView, BlackOutListSwipeView, ProgressOverLay).Execute();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The FAB and the dialog's Save button both use this listener, and the view id decides
        /// which case runs.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.fab:
                    // The content root supplies only layout parameters; attachToRoot is false so
                    // the dialog, not the activity, holds the inflated view.
                    var root = FindViewById(Android.Resource.Id.Content) as ViewGroup;
                    var customView = LayoutInflater.From(this).Inflate(Resource.Layout.lyt_dig_date, root, false);

                    var dialogbuilder = new Android.Support.V7.App.AlertDialog.Builder(this);
                    dialogbuilder.SetView(customView);

                    BlackOutDateText = customView.FindViewById<EditText>(Resource.Id.editText);
                    SaveBlackOutDate = customView.FindViewById<Button>(Resource.Id.save_issue);

                    BlackOutDateText.SetOnTouchListener(this);
                    SaveBlackOutDate.SetOnClickListener(this);

                    // Prefills today's date in the same dd/MM/yyyy pattern that Save parses. The
                    // quoted slashes stay literal whatever the culture's date separator is.
                    BlackOutDateText.Text = DateTime.Now.Date.ToString("dd'/'MM'/'yyyy");
                    // Any text change, including one written by the date picker, clears IsTouched
                    // so the next touch opens the picker again.
                    BlackOutDateText.TextChanged += BlackOutDateText_TextChanged;

                    AlertDialog = dialogbuilder.Create();
                    AlertDialog.Show();
                    break;
                case Resource.Id.save_issue:
                    // Only emptiness is checked here. Text that does not match dd/MM/yyyy makes
                    // ParseExact throw a FormatException.
                    if (!string.IsNullOrEmpty(BlackOutDateText.Text))
                    {
                        // The parsed value is used only to get the weekday name. The DATE column
                        // stores the raw text.
                        DateTime _selecteDateTime = DateTime.ParseExact(BlackOutDateText.Text, "dd'/'MM'/'yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        string SaveDate = BlackOutDateText.Text;
                        string _dayOfWeek = _selecteDateTime.ToString("dddd"); //Wednesday
                        // TIME records the current clock time in 12-hour form, not a time tied to
                        // the chosen date.
                        string _timeStart = DateTime.Now.ToString("hh:mm tt"); // 12:00 TT
                        string Query = "INSERT INTO BLACKOUT(DATE,TIME,DAY) VALUES(?, ?, ?)";
                        // The three values bind in order to the three placeholders.
                        App.SmartDatabse.Sqldb.ExecSQL(Query, new Java.Lang.Object[] { SaveDate, _timeStart, _dayOfWeek });
                        Android.Widget.Toast.MakeText(this, "Vacation Date Has Been Added.", Android.Widget.ToastLength.Short).Show();
                        // Reloads the list so the new row appears. FetchData builds a fresh
                        // adapter instead of updating the old one.
                        new FetchData(this, AllCaughtUp, BlackOutListView, BlackOutListSwipeView, ProgressOverLay).Execute();
                        AlertDialog.Dismiss();
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "Select To Add Vacation Date First.", Android.Widget.ToastLength.Short).Show();
                    }
                    break;
            }
        }

        private void BlackOutDateText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            IsTouched = false;
        }

        /// <summary>
        /// Guards against several picker launches from one gesture. A touch delivers multiple
        /// events, such as down, move and up, and only the first one opens the dialog until the
        /// text changes or the picker is cancelled.
        /// </summary>
        bool IsTouched = false;
        public bool OnTouch(View v, MotionEvent e)
        {
            // App.IsDateDialogCanceled is consumed here: it resets the guard once and is then
            // cleared, so a cancelled picker can be reopened.
            if (App.IsDateDialogCanceled)
            {
                IsTouched = false;
                App.IsDateDialogCanceled = false;
            }

            if (!IsTouched)
            {
                if (v == BlackOutDateText)
                {
                    // The display and parse patterns both match the dd/MM/yyyy format that Save
                    // expects.
                    ShowDateDialog(this, BlackOutDateText, "dd'/'MM'/'yyyy", "dd'/'MM'/'yyyy");
                    Input.HideSoftInputFromWindow(BlackOutDateText.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                }
                IsTouched = true;
            }
            // Returning true consumes every touch, so the EditText's own touch handling does not
            // run on these events.
            return true;
        }

        public void OnRefresh()
        {
            // Pull-to-refresh reload. No progress bar is passed, so only the swipe spinner shows.
            new FetchData(this, AllCaughtUp, BlackOutListView, BlackOutListSwipeView).Execute();
        }

        public bool IsAnimatingOut = false;


        /// <summary>
        /// Acts as both the scroll listener and the animation listener. Type records which
        /// animation was started last, so the callbacks react only to the hide animation.
        /// </summary>
        public class OnRecyclerScroll : RecyclerView.OnScrollListener, Android.Support.V4.View.IViewPropertyAnimatorListener
        {
            FloatingActionButton FloatButton;
            public OnRecyclerScroll(FloatingActionButton FloatButton)
            {
                this.FloatButton = FloatButton;
            }

            public bool IsAnimatingOut = false;

            /// <summary>
            /// 1 means hiding and 2 means showing. Only AnimateOut registers this listener.
            /// </summary>
            int Type = 0;
            public void OnAnimationCancel(View view)
            {
                if (Type == 1)
                {
                    IsAnimatingOut = false;
                }
            }

            public void OnAnimationEnd(View view)
            {
                if (Type == 1)
                {
                    IsAnimatingOut = false;
                    // Invisible rather than Gone keeps the layout space, and OnScrolled checks for
                    // Invisible before animating the button back in.
                    view.Visibility = ViewStates.Invisible;
                }
            }

            public void OnAnimationStart(View view)
            {
                if (Type == 1)
                {
                    IsAnimatingOut = true;
                }
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                // A positive dy means scrolling toward the end of the list. IsAnimatingOut stops
                // the hide animation from restarting on every scroll event while it is running.
                if (FloatButton.Visibility == ViewStates.Visible && dy > 0 && !IsAnimatingOut)
                {
                    AnimateOut(FloatButton);
                }
                else if (FloatButton.Visibility == ViewStates.Invisible && dy < 0)
                {
                    // Only a fully hidden button is restored, that is one set Invisible after the
                    // hide animation ended.
                    AnimateIn(FloatButton);
                }
            }
            void AnimateOut(FloatingActionButton FloatButton)
            {
                Type = 1;
                // Shrinks and fades the button to zero. WithLayer renders it on a hardware layer
                // for the length of the animation.
                Android.Support.V4.View.ViewCompat.Animate(FloatButton).ScaleX(0).ScaleY(0).Alpha(0)
                      .SetInterpolator(new Android.Support.V4.View.Animation.FastOutSlowInInterpolator()).WithLayer()
                      .SetListener(this)
                      .Start();
            }

            void AnimateIn(FloatingActionButton FloatButton)
            {
                Type = 2;
                // The button must be visible before it animates back from scale 0 and alpha 0.
                FloatButton.Visibility = ViewStates.Visible;
                // SetListener(null) removes the listener that AnimateOut set, so the hide
                // callbacks do not fire for the show animation.
                Android.Support.V4.View.ViewCompat.Animate(FloatButton).ScaleX(1).ScaleY(1).Alpha(1)
                      .SetInterpolator(new Android.Support.V4.View.Animation.FastOutSlowInInterpolator()).WithLayer()
                      .SetListener(null)
                      .Start();
            }
        }


        /// <summary>
        /// The database read runs in DoInBackground, and all view changes happen in OnPreExecute
        /// and OnPostExecute, which AsyncTask runs on the UI thread.
        /// </summary>
        public class FetchData : AsyncTask
        {
            public List<BlackOut> BlackOutList;
            public BlackOutRecyclerAdapter BlackOutRecyclerAdapter;


            public SwipeRefreshLayout BlackOutListSwipeView;
            public RecyclerView BlackOutListView;
            public Context CurrentContext;
            public LinearLayout AllCaughtUp;
            public ProgressBar ToolProgress;

            /// <summary>
            /// ToolProgress is optional; passing null skips the overlay.
            /// </summary>
            public FetchData(Context CurrentContext, LinearLayout AllCaughtUp, RecyclerView BlackOutListView, SwipeRefreshLayout BlackOutListSwipeView, ProgressBar ToolProgress = null)
            {
                this.CurrentContext = CurrentContext;
                this.AllCaughtUp = AllCaughtUp;

                BlackOutList = new List<BlackOut>();
                this.BlackOutListView = BlackOutListView;
                this.BlackOutListSwipeView = BlackOutListSwipeView;
                this.ToolProgress = ToolProgress;
            }
            protected override void OnPreExecute()
            {
                if (ToolProgress != null)
                {
                    ToolProgress.Visibility = ViewStates.Visible;
                }
                // Shows the swipe spinner for both the first load and a refresh.
                BlackOutListSwipeView.Refreshing = true;
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // Only the list is produced here; views are never touched off the UI thread.
                BlackOutList = App.SmartDatabse.GetBlackOut;
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                // An empty result shows the caught-up layout and hides the whole swipe container,
                // list included.
                if (BlackOutList.Count == 0)
                {
                    AllCaughtUp.Visibility = ViewStates.Visible;
                    BlackOutListSwipeView.Visibility = ViewStates.Gone;
                }
                else
                {
                    AllCaughtUp.Visibility = ViewStates.Gone;
                    BlackOutListSwipeView.Visibility = ViewStates.Visible;
                }
                if (ToolProgress != null)
                {
                    ToolProgress.Visibility = ViewStates.Gone;
                }

                // CurrentContext is cast to Activity, so callers must pass an Activity.
                BlackOutRecyclerAdapter = new BlackOutRecyclerAdapter((Android.App.Activity)CurrentContext, BlackOutList);
                BlackOutListView.SetAdapter(BlackOutRecyclerAdapter);
                BlackOutRecyclerAdapter.NotifyDataSetChanged();
                // Stops the spinner once the new adapter is in place.
                BlackOutListSwipeView.Refreshing = false;
            }
        }
    }
}
