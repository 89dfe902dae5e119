/*
 * Binds a call-log list to a RecyclerView and handles tapping, calling and blocking its rows. Row
 * 0 is a fixed header, and call entries start at row 1, so every method that takes an adapter
 * position subtracts one before indexing PublicList. Tapping a row stores the call in
 * App.SelectedCall and opens CallLogView. Blocking first checks the database for an existing
 * block. If there is none, it shows a snackbar, and the insert into EXCEPTIONCONTACTS runs only
 * when that snackbar times out or is replaced. Database work goes through the shared
 * App.InsertQuery string, which is set before the matching App.SmartDatabse property is read.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System.Collections.Generic;
using Android.Graphics;
using Android.Net;
using Android.Content;
using Android.Telephony;
using Android.Support.Design.Widget;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Microsoft.AppCenter.Analytics;
using Android.Provider;

namespace Smart_SMS.ListItemViews
{
    public class CallParamRecycleAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Activity used to start CallLogView and the dialer, and to find the snackbar's anchor
        /// view.
        /// </summary>
        public Activity CurrentContext;

        /// <summary>
        /// Backing list for the call rows; adapter position p shows PublicList[p - 1].
        /// </summary>
        public List<CallParam> PublicList;

        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Call chosen by the last BlockUser call; IsAlreadyBlocked and SnacksDismissed both read
        /// it.
        /// </summary>
        public CallParam RecentlyBlockedItem;

        /// <summary>
        /// Highest position animated so far; starting at -1 lets position 0 animate on first use.
        /// </summary>
        int LastPosition = -1;


        public CallParamRecycleAdapter(Activity Act, List<CallParam> CallList)
        {
            CurrentContext = Act;
            PublicList = CallList;
        }

        /// <summary>
        /// One extra row for the header, so an empty list still yields a count of 1.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return PublicList.Count + 1;
            }
        }

        /// <summary>
        /// View type 0 is the header row, and 1 is every call row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The view type decides which holder class the cast below expects.
            int ViewType = GetItemViewType(position);

            if (ViewType == 1)
            {
                // Removes the header offset, so adapter row 1 shows PublicList[0].
                position = (position != 0) ? position - 1 : 0;

                CallParam CurrentParams = PublicList[position];

                CallParamRecycleAdapter.CallLogHolder CallHolder = holder as CallParamRecycleAdapter.CallLogHolder;

                CallHolder.CallType.Text = CurrentParams.CallType;
                CallHolder.CallingNumber.Text = CurrentParams.CellNumber;
                CallHolder.CallingTime.Text = CurrentParams.Dates + " " + CurrentParams.Times;

                // Both branches set every view's visibility, because holders are recycled and
                // would otherwise keep the state of an earlier row.
                if (string.IsNullOrEmpty(CurrentParams.MsgLog) == true)
                {

                    CallHolder.MessageText.Visibility = ViewStates.Gone;
                    CallHolder.SentVia.Visibility = ViewStates.Gone;

                    // With no message, a SIM badge is shown unless SimId is "0" or "-1". For
                    // example, SimId "2" shows a badge reading 2.
                    if (CurrentParams.SimId == "0" || CurrentParams.SimId == "-1")
                    {
                        CallHolder.NotificationBadgeCount.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        CallHolder.NotificationBadgeCount.Visibility = ViewStates.Visible;
                        CallHolder.NotificationBadgeCount.Text = CurrentParams.SimId;
                    }


                }
                else
                {
                    // A row with a message shows the text and SIM name instead, and hides the
                    // badge.
                    CallHolder.MessageText.Text = CurrentParams.MsgLog;
                    CallHolder.SentVia.Text = CurrentParams.SimName;
                    CallHolder.MessageText.Visibility = ViewStates.Visible;
                    CallHolder.SentVia.Visibility = ViewStates.Visible;
                    CallHolder.NotificationBadgeCount.Visibility = ViewStates.Gone;
                }


                // An empty contact name hides the name view, leaving only the number.
                if (string.IsNullOrEmpty(CurrentParams.CellName) == true)
                {
                    CallHolder.ContactName.Visibility = ViewStates.Gone;
                }
                else
                {
                    CallHolder.ContactName.Text = CurrentParams.CellName;
                    CallHolder.ContactName.Visibility = ViewStates.Visible;
                }

                CallHolder.CallTypeImage.SetImageBitmap(CurrentParams.CallBitmap);

                return;
            }
            else
            {
                // Position 0 always maps to the header, whose text is fixed.
                CallParamRecycleAdapter.CallLogHeaderHolder HeaderHolder = holder as CallParamRecycleAdapter.CallLogHeaderHolder;

                HeaderHolder.HeaderTitle.Text = "SMART SMS";
                HeaderHolder.HeaderSubTitle.Text = "View the Log we have Gathered for you.";

                return;
            }
        }

        /// <summary>
        /// Scales the view from 0 to full size around its centre. Only positions past LastPosition
        /// animate, so rows animate once while scrolling down and do not replay when scrolling back
        /// up.
        /// </summary>
        private void SetAnimation(View ViewToAnimate, int Position)
        {

            if (Position > LastPosition)
            {

                var random = new Java.Util.Random();

                ScaleAnimation anim = new ScaleAnimation(0.0f, 1.0f, 0.0f, 1.0f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
                anim.Duration = random.NextInt(501);//to make duration random number between [0,501)
                ViewToAnimate.StartAnimation(anim);
                LastPosition = Position;
            }

        }


        /// <summary>
        /// Any view type other than 1 inflates the header layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case 1:

                    View CallViewHolder = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.inside_call_log_view_holder, parent, false);

                    // OnClick is passed in as the row's listener, so each tap reaches this
                    // adapter.
                    CallParamRecycleAdapter.CallLogHolder CallHolder = new CallParamRecycleAdapter.CallLogHolder(CallViewHolder, OnClick);

                    return CallHolder;
                case 0:
                default:
                    View CallHeaderViewHolder = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.call_log_list_header, parent, false);

                    CallParamRecycleAdapter.CallLogHeaderHolder HeaderHolder = new CallParamRecycleAdapter.CallLogHeaderHolder(CallHeaderViewHolder);

                    return HeaderHolder;
            }

        }

        /// <summary>
        /// Position includes the header, hence the -1. The selected call goes through App.SelectedCall
        /// for CallLogView to read.
        /// </summary>
        public void OnClick(int position)
        {
            // Subscribers receive the raw adapter position, header included.
            ItemClick?.Invoke(this, position);
            // Row 0 is the header and is never built as a CallLogHolder, so a click arrives with
            // position 1 or more.
            App.SelectedCall = PublicList[position - 1];
            CurrentContext.StartActivity(typeof(CallLogView));
        }

        public class CallLogHolder : RecyclerView.ViewHolder
        {
            public TextView CallType { get; private set; }
            public ImageView CallTypeImage { get; private set; }
            public TextView CallingNumber { get; private set; }
            public TextView CallingTime { get; private set; }
            public TextView MessageText { get; private set; }
            public TextView SentVia { get; private set; }
            public TextView ContactName { get; private set; }
            public TextView NotificationBadgeCount { get; private set; }

            public CallLogHolder(View convertView, Action<int> Listener) : base(convertView)
            {
                CallType = convertView.FindViewById<TextView>(Resource.Id.callLogTypeText);
                CallingNumber = convertView.FindViewById<TextView>(Resource.Id.callLogNumberText);
                CallingTime = convertView.FindViewById<TextView>(Resource.Id.callLogTimeText);
                CallTypeImage = convertView.FindViewById<ImageView>(Resource.Id.callLogImage);
                MessageText = convertView.FindViewById<TextView>(Resource.Id.MessageTexts);
                SentVia = convertView.FindViewById<TextView>(Resource.Id.ftvSentVia);
                ContactName = convertView.FindViewById<TextView>(Resource.Id.callLogUserText);
                NotificationBadgeCount = convertView.FindViewById<TextView>(Resource.Id.ftvMsgBadge);
                // LayoutPosition counts the header row, which OnClick then subtracts.
                convertView.Click += (sender, e) => Listener(base.LayoutPosition);

            }
        }

        public void CallUser(int Position)
        {
            // Position 3 maps to index 2, and position 0 maps to index 0.
            int NewPosition = (Position != 0) ? Position - 1 : 0;

            if (PublicList.Count > 0)
            {
                // ActionCall places the call directly rather than opening the dialer with the
                // number filled in.
                Intent DialerIntent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + PublicList[NewPosition].CellNumber));
                DialerIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                CurrentContext.StartActivity(DialerIntent);
                return;
            }
            else
            {
                // With an empty list, the adapter first refills it from App.CallsList, dials from
                // the refilled list, and then redraws every row. If both lists are empty, nothing
                // happens.
                if(App.CallsList.Count > 0)
                {
                    PublicList.AddRange(App.CallsList);
                    Intent DialerIntent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + PublicList[NewPosition].CellNumber));
                    DialerIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    CurrentContext.StartActivity(DialerIntent);
                    NotifyDataSetChanged();
                }
                      
            }
        }

        public void BlockUser(int Position)
        {
            // Same header offset as CallUser: position 0 and position 1 both pick the first call.
            int NewPosition = (Position != 0) ? Position - 1 : 0;

            if (PublicList.Count > 0)
            {
                // IsAlreadyBlocked and the undo snackbar both read this field, so it has to be set
                // before either of them runs.
                RecentlyBlockedItem = PublicList[NewPosition];

                // A number that is already blocked only gets a toast. Otherwise the block waits
                // for the snackbar to close.
                if(IsAlreadyBlocked == true)
                {
                    //already blocked
                    global::Android.Widget.Toast.MakeText(CurrentContext, "This Number Is Already Blocked.", global::Android.Widget.ToastLength.Long).Show();
                }else
                {
                    //not blocked
                    ShowUndoSnackbar();
                }

                // An empty list is ignored, and RecentlyBlockedItem keeps its earlier value.
                return;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Looks for a row with this number and exception type 3. The query text goes through
        /// App.InsertQuery, so it must be assigned before IsValueExisted is read.
        /// </summary>
        public bool IsAlreadyBlocked
        {
            get
            {
                // SqlText doubles any single quotes, so a number containing ' stays inside the
                // quoted literal.
                App.InsertQuery = "SELECT * FROM EXCEPTIONCONTACTS WHERE CONTACTNUMBER = '" + SqlText(RecentlyBlockedItem.CellNumber) + "' AND EXCEPTIONTYPE = 3";

                if(App.SmartDatabse.IsValueExisted)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public void ConfirmBlock(CallParam BlockedItem)
        {
            // Stores the name, number and lookup URI, typed as BlackListed. A null value becomes
            // an empty string through SqlText.
            App.InsertQuery = "INSERT INTO EXCEPTIONCONTACTS(CONTACTNAME,CONTACTNUMBER,CONTACTPHOTO,EXCEPTIONTYPE,CALLTYPEFLAG,CUSMESSAGE,FLAG) VALUES('" + SqlText(BlockedItem.CellName) + "', '" + SqlText(BlockedItem.CellNumber) + "','" + SqlText(BlockedItem.ContactLookUpUri) + "'," + ((int)Activities.ExceptionType.BlackListed).ToString() + "," + 0.ToString() + ",'', 0)";

            // Reading InsertData comes after InsertQuery is set, which is the order the shared
            // query string requires.
            if (App.SmartDatabse.InsertData == true)
            { }
        }

        private static string SqlText(object Value)
        {
            // Convert.ToString turns null into an empty string, and Replace doubles each quote.
            // For example, O'Neil becomes O''Neil.
            return Convert.ToString(Value).Replace("'", "''");
        }

        public void RemoveBlock()
        {
            //do nothing   
        }

        private void ShowUndoSnackbar()
        {
            // The snackbar anchors on the activity's mainGroup view.
            View MainGroup = CurrentContext.FindViewById(Resource.Id.mainGroup);

            Snackbar MySnack = Snackbar.Make(MainGroup, "Phone Number Blocked.", Snackbar.LengthIndefinite);

            // The Undo action dismisses with the action event, which OnDismissed does not treat as
            // a confirm, so no insert happens.
            MySnack.SetAction("Undo", (v) =>
            {
                RemoveBlock();
            });

            // A 5000 ms duration replaces the indefinite length given to Make, so the snackbar can
            // time out and trigger the insert.
            MySnack.SetDuration(5000);

            // The callback copies RecentlyBlockedItem now, before a later block can change the
            // field.
            MySnack.AddCallback(new SnacksDismissed(this));

            MySnack.Show();
        }

        public class CallLogHeaderHolder : RecyclerView.ViewHolder
        {
            public ImageView HeaderImage { get; set; }
            public TextView HeaderTitle { get; set; }
            public TextView HeaderSubTitle { get; set; }
            public CallLogHeaderHolder(View convertView) : base(convertView)
            {
                HeaderImage = convertView.FindViewById<ImageView>(Resource.Id.callLogHeaderImage);
                HeaderTitle = convertView.FindViewById<TextView>(Resource.Id.callLogHeaderTitle);
                HeaderSubTitle = convertView.FindViewById<TextView>(Resource.Id.callLogSubTitle);
            }
        }


        /// <summary>
        /// Turns snackbar dismissal into the actual database insert for one blocked call.
        /// </summary>
        public class SnacksDismissed : Snackbar.Callback
        {
            readonly CallParamRecycleAdapter Adapter;
            /// <summary>
            /// Holds the call captured at construction, so ConfirmBlock always receives the item
            /// this snackbar was shown for.
            /// </summary>
            readonly CallParam BlockedItem;

            public SnacksDismissed(CallParamRecycleAdapter adapter)
            {
                Adapter = adapter;
                BlockedItem = adapter.RecentlyBlockedItem;
            }

            public override void OnDismissed(Snackbar transientBottomBar, int e)
            {
                // Only a timeout, or being replaced by another snackbar, commits the block. A
                // swipe, the Undo action or a manual dismissal adds nothing to the database.
                if (e == Snackbar.Callback.DismissEventTimeout || e == Snackbar.Callback.DismissEventConsecutive)
                {
                    Adapter.ConfirmBlock(BlockedItem);
                }

            }

            public override void OnShown(Snackbar sb)
            {
                base.OnShown(sb);
            }


        }

    }

}
