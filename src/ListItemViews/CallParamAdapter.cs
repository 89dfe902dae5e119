/*
 * Feeds a list view from a List of CallParam records. Count and the indexer read that list
 * directly. GetView inflates a CallLogSngCard layout only when no recycled view is offered, and
 * keeps the card's child views in a CallLogHolder stored on the view's Tag. Every call then
 * rebinds each field from the record, so a recycled card never keeps text or visibility from the
 * record it showed before.
 */
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace Smart_SMS.ListItemViews
{
    public class CallParamAdapter : BaseAdapter<CallParam>
    {

        public Activity CurrentContext;
        /// <summary>
        /// The caller's list is held by reference, so changes the caller makes show after
        /// NotifyDataSetChanged.
        /// </summary>
        public List<CallParam> PublicList;
        public CallParamAdapter(Activity Act, List<CallParam> CallList)
        {
            CurrentContext = Act;
            PublicList = CallList;
        }

        /// <summary>
        /// Holds the card's child views so FindViewById runs once per inflated card, not on every
        /// scroll.
        /// </summary>
        public class CallLogHolder : Java.Lang.Object
        {
            public TextView CallType;
            public ImageView CallTypeImage;
            public TextView CallingNumber;
            public TextView CallingTime;
            public TextView MessageText;
            public TextView SentVia;
            public TextView ContactName;
        }


        // 1. Indexer
        public override CallParam this[int position]
        {
            get
            {
                return PublicList[position];

            }
        }
        // 2. List Count

        public override int Count
        {
            get
            {
                return PublicList.Count;
            }
        }
        // 3. To Access Each Invidual Object From List
        public override long GetItemId(int position)
        {
            // The position doubles as the id, so an item's id changes when items before it are
            // inserted or removed.
            return position;
        }
        // 4. Return Inflated View, This Is Very Important
        // This Method Create One View Only, And Later Reuse, Instead Of Creating All Objects
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            CallParam item = PublicList[position];

            CallLogHolder holder;
            // Intialize Null View
            if (convertView == null)
            {
                convertView = CurrentContext.LayoutInflater.Inflate(Resource.Layout.CallLogSngCard, null);
                holder = new CallLogHolder()
                {
                    CallType = convertView.FindViewById<TextView>(Resource.Id.CallType),
                    CallingNumber = convertView.FindViewById<TextView>(Resource.Id.CallingNumber),
                    CallingTime = convertView.FindViewById<TextView>(Resource.Id.CallingTime),
                    CallTypeImage = convertView.FindViewById<ImageView>(Resource.Id.CallTypeImage),
                    MessageText = convertView.FindViewById<TextView>(Resource.Id.MessageText),
                    SentVia = convertView.FindViewById<TextView>(Resource.Id.SentVia),
                    ContactName = convertView.FindViewById<TextView>(Resource.Id.ContactName)
            };
                convertView.Tag = holder;
            }
            else
            {
                // A recycled card already carries the holder it was given when it was first
                // inflated.
                holder = (CallLogHolder)convertView.Tag;
            }


            // Append Values Here
            holder.CallType.Text = item.CallType;
            holder.CallingNumber.Text = item.CellNumber;
            holder.CallingTime.Text = item.Dates + " " + item.Times;

            // Both branches set visibility, because a recycled card may have been hidden or shown
            // for an earlier item. For example, a card hidden for a call with no message must be
            // made visible again for a row that has one.
            if (string.IsNullOrEmpty(item.MsgLog))
            {
                holder.MessageText.Visibility = ViewStates.Gone;
                holder.SentVia.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.MessageText.Text = item.MsgLog;
                holder.SentVia.Text = item.SimName;
                holder.MessageText.Visibility = ViewStates.Visible;
                holder.SentVia.Visibility = ViewStates.Visible;
            }

            // The same rule applies to the contact name: an empty name hides the line, and a
            // present one restores it.
            if (string.IsNullOrEmpty(item.CellName))
                holder.ContactName.Visibility = ViewStates.Gone;
            else
            {
                holder.ContactName.Text = item.CellName;
                holder.ContactName.Visibility = ViewStates.Visible;
            }
            // A null CallBitmap shows no image, so no icon from an earlier row carries over.
            holder.CallTypeImage.SetImageBitmap(item.CallBitmap);

            return convertView;
        }

    }
}
