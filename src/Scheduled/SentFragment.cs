/*
 * Lists scheduled messages already sent. Rows are read synchronously from App.SmartDatabse in
 * OnCreateView and passed to RecyclerSentItemAdapter, which can delete or resend them. LoadData
 * then picks the list or the empty-state view once per view creation.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Smart_SMS.HelperClass;

namespace Smart_SMS.Scheduled
{
    //This Fragment Lists All The Scheduled Message With 1 Status.
    public class SentFragment : Fragment
    {
        /// <summary>
        /// Shared by reference with RecyclerSentItemAdapter, which removes deleted items from it.
        /// </summary>
        private List<ScheduleItemParam> ItemList;
        private RecyclerSentItemAdapter ItemAdapter;

        public SentFragment()
        {

        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View V = inflater.Inflate(Resource.Layout.RecyclerFragmentView, container, false);
            RecyclerView RecycleView = V.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // A layout manager is required before the RecyclerView lays out any card.
            RecycleView.SetLayoutManager(new LinearLayoutManager(Context));
            // Each call builds a new RecyclerView, so only one decoration is ever attached.
            RecycleView.AddItemDecoration(new MarginItemDecoration(8));
            ImageView NoItem = V.FindViewById<ImageView>(Resource.Id.NoRecord);
            RelativeLayout Ic = V.FindViewById<RelativeLayout>(Resource.Id.ListContainer);
            ProgressBar PrgBar = V.FindViewById<ProgressBar>(Resource.Id.loading);

            // Status 1 selects messages that have already been sent.
            ItemList = App.SmartDatabse.GetScheduledList(1);

            ItemAdapter = new RecyclerSentItemAdapter(Activity, ItemList);

            RecycleView.SetAdapter(ItemAdapter);

            LoadData(RecycleView, NoItem, Ic, PrgBar);

            return V;
        }

        /// <summary>
        /// The empty-state check runs only here. After a delete empties the list, the empty view
        /// appears only when the fragment's view is built again.
        /// </summary>
        void LoadData(RecyclerView LView, ImageView ImView, RelativeLayout Ic, ProgressBar PrgBar)
        {
            if (ItemList.Count == 0)
            {
                LView.Visibility = ViewStates.Gone;
                Ic.Visibility = ViewStates.Visible;
                PrgBar.Visibility = ViewStates.Gone;
                ImView.Visibility = ViewStates.Visible;
            }
            else
            {
                LView.Visibility = ViewStates.Visible;
                Ic.Visibility = ViewStates.Gone;
            }
        }
    }
}
