/*
 * Shows a header row followed by one row per BlackOut, and handles that list's edits and
 * deletions. Every click, whether on a row's delete or edit button or on the edit dialog's Save
 * button, goes to this adapter's OnClick, which tells them apart by view id. Delete sets FLAG = 1
 * on the BLACKOUT row and drops the item from the list. Edit opens a dialog whose date field shows
 * a date picker on touch, and Save writes the new date, time and weekday to the table and to the
 * in-memory item. The Id and Position fields carry the edited row from OpenBlackOutDate to the
 * Save click, so a save only works after a dialog has been opened.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using System;
using Android.Text;
using evroren.smartsms;
using Android.Util;

namespace Smart_SMS.HelperClass
{
    public class BlackOutRecyclerAdapter : RecyclerView.Adapter, View.IOnClickListener, View.IOnTouchListener
    {
        private Activity CurrentContext;
        private List<BlackOut> BlackOutList;
        private Android.Support.V7.App.AlertDialog AlertDialog;
        private EditText BlackOutDateText;
        private Button SaveBlackOutDate;
        /// <summary>
        /// Database id and list index of the row being edited, set by OpenBlackOutDate and read by
        /// the Save branch of OnClick.
        /// </summary>
        private int Id;
        private int Position;

        /// <summary>
        /// Keeps the date picker from opening again on further touches; re-armed when the field's
        /// text changes or the picker reports a cancel.
        /// </summary>
        private bool IsTouched = false;


        public BlackOutRecyclerAdapter(Activity CurrentContext, List<BlackOut> BlackOutList)
        {
            this.CurrentContext = CurrentContext;
            this.BlackOutList = BlackOutList;
        }

        /// <summary>
        /// One extra row for the header at position 0, so a list of 3 blackouts gives 4 rows.
        /// </summary>
        public override int ItemCount => BlackOutList.Count + 1;



        public override int GetItemViewType(int position)
        {
            // Position 0 is the header (type 0) and every other position is a blackout row (type
            // 1).
            return position == 0 ? 0 : 1;
        }



        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int viewType = GetItemViewType(position);

            // List indexes are shifted by one because of the header, so adapter position 3 reads
            // BlackOutList[2].
            BlackOut Item = BlackOutList != null && viewType == 1 ? BlackOutList[position - 1] : null;

            if (viewType == 1)
            {
                var mholder = holder as BlackOutHolder;
                // Item.Date is stored as dd/MM/yyyy, as BlackOutDays saves it, whatever the culture.
                var Day = DateTime.ParseExact(Item.Date, "dd'/'MM'/'yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // The year and the weekday-day-month text go to separate views, with names
                // formatted in the current culture.
                mholder.TextYear.Text = Day.ToString("yyyy");
                mholder.TextDate.Text = Day.ToString("ddd, dd MMM");
                // The tags hold the list index rather than the adapter position, so OnClick can
                // index BlackOutList directly.
                mholder.DeleteBlackOut.SetTag(Resource.Id.deleteBlackOut, position - 1);
                mholder.EditBlackOut.SetTag(Resource.Id.editBlackOut, position - 1);
                // The adapter itself is the click listener, so both buttons arrive in OnClick.
                mholder.DeleteBlackOut.SetOnClickListener(this);
                mholder.EditBlackOut.SetOnClickListener(this);

            }
        }

       


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view;

            // Only type 1 gets a blackout row layout; any other type falls through to the header
            // layout.
            switch (viewType)
            {
                case 1:
                    view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_blackout_layout, parent, false);
                    var holder = new BlackOutHolder(view);

                    return holder;

            }

            view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.BlackOutHeaderLayout, parent, false);
            var headView = new BlackOutHeaderView(view);

            return headView;
        }


        public override long GetItemId(int position)
        {
            return position;
        }


        public void OnClick(View v)
        {
            // The view id decides the action: the row's delete button, its edit button, or Save in
            // the edit dialog.
            switch (v.Id)
            {
                case Resource.Id.deleteBlackOut:
                    var mPosition = (int) v.GetTag(Resource.Id.deleteBlackOut);
                    var Blackout = BlackOutList[mPosition];
                    // The row is marked with FLAG = 1 instead of being removed from the table.
                    var Query = "UPDATE BLACKOUT SET FLAG = 1 WHERE ID = ?";
                    var sqldb = App.SmartDatabse.Sqldb;

                    sqldb.ExecSQL(Query, new Java.Lang.Object[] { Blackout.Id });
                    BlackOutList.Remove(Blackout);
                    Toast.MakeText(CurrentContext, "Black Out Date Has Been Deleted.", ToastLength.Short).Show();
                    // A full refresh rebinds every row, so the tags of the rows after the removed
                    // one get their shifted list indexes.
                    NotifyDataSetChanged();

                    break;
                case Resource.Id.editBlackOut:
                    var ePosition = (int) v.GetTag(Resource.Id.editBlackOut);
                    var EBlackOut = BlackOutList[ePosition];

                    OpenBlackOutDate(EBlackOut.Id, ePosition, EBlackOut.Date);

                    break;
                case Resource.Id.saveBlackOutDate:

                    if (!string.IsNullOrEmpty(BlackOutDateText.Text))
                    {
                        // DAY stores the full weekday name of the chosen date, for example
                        // "Monday", and TIME stores the current clock time, for example "03:45
                        // PM".
                        var ddate = DateTime.ParseExact(BlackOutDateText.Text, "dd'/'MM'/'yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dddd");
                        var dtime = DateTime.Now.ToString("hh:mm tt");
                        var SQLQuery = "UPDATE BLACKOUT SET DATE = ?, TIME = ?, DAY = ? WHERE ID = ?";
                        sqldb = App.SmartDatabse.Sqldb;

                        // Parameters bind in order to DATE, TIME, DAY and the Id saved by
                        // OpenBlackOutDate.
                        sqldb.ExecSQL(SQLQuery, new Java.Lang.Object[] { BlackOutDateText.Text, dtime, ddate, Id });

                        // The in-memory item at Position is updated to match the database, so the
                        // list does not need to be reloaded.
                        var ListBlackOut = BlackOutList[Position];
                        ListBlackOut.Date = BlackOutDateText.Text;
                        ListBlackOut.Time = dtime;
                        ListBlackOut.Day = ddate;

                        NotifyDataSetChanged();

                        Toast.MakeText(CurrentContext, "Black Out Date Has Been Updated.", ToastLength.Short).Show();
                        // The dialog closes only after a successful save; with an empty field it
                        // stays open and a toast asks for a date.
                        AlertDialog.Dismiss();



                    }
                    else
                    {
                        Toast.MakeText(CurrentContext, "Select To Update Black Out Date First.", ToastLength.Short).Show();
                    }

                    break;

            }
        }




        /// <summary>
        /// Records which row is being edited, then builds a new dialog. Its date field and Save
        /// button replace the fields used by OnClick and OnTouch.
        /// </summary>
        private void OpenBlackOutDate(int Id, int Position, string Date)
        {
            this.Id = Id;
            this.Position = Position;
            // The content view is passed only as the layout parent; with attachToRoot false the
            // dialog view is not added to it.
            ViewGroup viewGroup = (ViewGroup) CurrentContext.FindViewById(Android.Resource.Id.Content);
            View dialogView = LayoutInflater.From(CurrentContext).Inflate(Resource.Layout.updateblackoutclass, viewGroup, false);
            Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(CurrentContext);
            builder.SetView(dialogView);
            BlackOutDateText = (EditText)dialogView.FindViewById(Resource.Id.blackOutDateText);
            BlackOutDateText.Text = Date;
            SaveBlackOutDate = (Button)dialogView.FindViewById(Resource.Id.saveBlackOutDate);

            // A touch listener, not a click listener, opens the date picker.
            BlackOutDateText.SetOnTouchListener(this);
            SaveBlackOutDate.SetOnClickListener(this);
            BlackOutDateText.TextChanged += BlackOutDateText_TextChanged;

            AlertDialog = builder.Create();

            AlertDialog.Show();
        }

        /// <summary>
        /// When the picker writes a date into the field, the next touch may open the picker again.
        /// </summary>
        private void BlackOutDateText_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsTouched = false;
        }

        /// <summary>
        /// Caches the year and date text views and the delete and edit buttons of one blackout row.
        /// </summary>
        public class BlackOutHolder : RecyclerView.ViewHolder
        {
            public TextView TextYear { get; set; }
            public TextView TextDate { get; set; }
            public ImageButton DeleteBlackOut { get; set; }
            public ImageButton EditBlackOut { get; set; }


            public BlackOutHolder(View convertView) : base(convertView)
            {
                TextYear = convertView.FindViewById<TextView>(Resource.Id.blackOutYearText);
                TextDate = convertView.FindViewById<TextView>(Resource.Id.blackOutDateText);
                DeleteBlackOut = convertView.FindViewById<ImageButton>(Resource.Id.deleteBlackOut);
                EditBlackOut = convertView.FindViewById<ImageButton>(Resource.Id.editBlackOut);
            }



        }


        /// <summary>
        /// Holds the header's image and texts; the adapter does not bind them.
        /// </summary>
        public class BlackOutHeaderView : RecyclerView.ViewHolder
        {
            public ImageView HeaderImage { get; set; }
            public TextView HeaderTitle { get; set; }
            public TextView HeaderSubTitle { get; set; }

            public BlackOutHeaderView(View convertView) : base(convertView)
            {
                HeaderImage = convertView.FindViewById<ImageView>(Resource.Id.blackOutHeaderImage);
                HeaderTitle = convertView.FindViewById<TextView>(Resource.Id.blackOutHeaderTitle);
                HeaderSubTitle = convertView.FindViewById<TextView>(Resource.Id.blackOutHeaderSubTitle);
            }
        }

        /// <summary>
        /// Opens the date picker once per arming. Returning true consumes every touch, so the
        /// EditText's own touch handling does not run.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // A cancelled picker leaves the text unchanged, so the TextChanged reset never fires;
            // this shared flag re-arms the picker instead.
            if (App.IsDateDialogCanceled)
            {
                IsTouched = false;
                App.IsDateDialogCanceled = false;
            }

            if (!IsTouched)
            {
                if (v == BlackOutDateText)
                {
                    // Passes the field to fill and the dd/MM/yyyy pattern that BlackOutDays and
                    // the Save branch expect.
                    DatePickerFragment.ShowDateDialog((Android.Support.V4.App.FragmentActivity) CurrentContext,
                        BlackOutDateText, "dd'/'MM'/'yyyy", "dd'/'MM'/'yyyy");
                }

                IsTouched = true;

            }

            return true;

        }
    }
}
