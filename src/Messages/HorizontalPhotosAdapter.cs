/*
 * Shows a horizontal list of photo thumbnails and lets the user open, caption or delete each one.
 * Glide loads each file path into its row. Tapping a row goes through the view holder to
 * ImageClicked, which opens a chooser with a content Uri. The caption and delete buttons come back
 * to the adapter's OnClick, which finds the item from the position stored in the button's tag.
 * ShowCaption puts its caption box into the static App.CaptionEditText. OnActivityResult later
 * writes a picked template into that box, so ShowCaption has to run before that result arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Smart_SMS.HelperClass;
using static Android.Provider.Telephony;

namespace Smart_SMS.Messages
{
    public class HorizontalPhotosAdapter : Android.Support.V7.Widget.RecyclerView.Adapter, View.IOnClickListener, IOnImageClicked
    {
        /// <summary>
        /// The Activity used for Glide loading, for starting the chooser and template activities,
        /// and as the owner of the bottom sheet, so the template result returns to this Activity.
        /// </summary>
        private Activity CurrentContext;
        /// <summary>
        /// The caller's list is used directly, so deleting a photo here removes it from the
        /// caller's list too.
        /// </summary>
        private List<ImageClass> ImagePath;
        /// <summary>
        /// A new dialog replaces this one on each ShowCaption call; the async handlers keep their
        /// own reference to the dialog they belong to.
        /// </summary>
        private Android.Support.Design.Widget.BottomSheetDialog BottomSheet;
        /// <summary>
        /// Leaves ImagePath null, and ItemCount reads ImagePath.Count directly, so an instance
        /// built this way must not be attached to a RecyclerView.
        /// </summary>
        public HorizontalPhotosAdapter()
        {

        }

        public HorizontalPhotosAdapter(Activity CurrentContext, List<ImageClass> ImagePath)
        {
            this.CurrentContext = CurrentContext;
            this.ImagePath = ImagePath;
        }

        public override int ItemCount => ImagePath.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ImageClass item = ImagePath?[position];
            var photoViewHolder = holder as HorizontalPhotosViewHolder;
            Glide.With(CurrentContext).Load(item.FilePath).Into(photoViewHolder.HorizontalImageView);
            // Each button's tag holds its row position under the button's own view id, and OnClick
            // reads it back using v.Id as the key. The value is the position at bind time, not a
            // live position.
            photoViewHolder.AddCaption.SetTag(Resource.Id.addcaption, position);
            photoViewHolder.DeletePhoto.SetTag(Resource.Id.deletephoto, position);
            // Both buttons report to this adapter, while a tap on the whole row goes to the view
            // holder instead.
            photoViewHolder.AddCaption.SetOnClickListener(this);
            photoViewHolder.DeletePhoto.SetOnClickListener(this);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_horizontal_photos, parent, false);

            // The adapter is passed as the IOnImageClicked listener, so row taps come back to
            // ImageClicked.
            var viewHolder = new HorizontalPhotosViewHolder(itemView, this);

            return viewHolder;
        }
        /// <summary>
        /// Called from the view holder with the adapter position; the chooser lets the user pick
        /// which app opens the image, given as the provider's content Uri.
        /// </summary>
        public void ImageClicked(int Position)
        {
            ImageClass item = ImagePath?[Position];
            Intent intent = new Intent();
            intent.SetAction(Intent.ActionView);
            // The intent carries a content Uri built from the file instead of a raw file path, and
            // the generic image MIME type lets any image viewer appear in the chooser.
            intent.SetDataAndType(evroren.smartsms.FilesProvider.GetPhotoUri(CurrentContext, new Java.IO.File(item.FilePath)), "image/*");
            // Without this read grant, the app picked from the chooser could not open the content
            // Uri.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            CurrentContext.StartActivity(Intent.CreateChooser(intent, "Open With"));
        }
        /// <summary>
        /// Holds the row's views and sends a tap anywhere on the row to the listener as the
        /// holder's current adapter position.
        /// </summary>
        public class HorizontalPhotosViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
        {
            public ImageView HorizontalImageView { get; set; }
            public IOnImageClicked Listner { get; set; }
            public Android.Support.V7.Widget.CardView AddCaption { get; set; }
            public Android.Support.V7.Widget.CardView DeletePhoto { get; set; }

            public HorizontalPhotosViewHolder(View itemView, IOnImageClicked Listner) : base(itemView)
            {
                HorizontalImageView = itemView.FindViewById<ImageView>(Resource.Id.horizontalImageView);
                AddCaption = itemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.addcaption);
                DeletePhoto = itemView.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.deletephoto);
                this.Listner = Listner;
                itemView.SetOnClickListener(this);
            }
            public void OnClick(View v)
            {
                Listner.ImageClicked(base.AdapterPosition);
            }
        }
        public void OnClick(View v)
        {
            int Position;
            ImageClass item;
            switch (v.Id)
            {

                case Resource.Id.addcaption:

                    // The tag key is the clicked view's id, the same key that OnBindViewHolder
                    // used for that button.
                    Position = (int)v.GetTag(v.Id);
                    item = ImagePath?[Position];
                    ShowCaption(item);

                    break;

                case Resource.Id.deletephoto:

                    Position = (int)v.GetTag(v.Id);
                    item = ImagePath?[Position];
                    // Deletes the database row whose ID matches the item, then removes the item
                    // from the in-memory list.
                    App.SmartDatabse.Sqldb.Delete("IMAGES", "ID = ?", new string[] { item.Id.ToString() });
                    ImagePath.Remove(item);
                    // NotifyItemRemoved runs the removal animation, and NotifyDataSetChanged
                    // rebinds the remaining rows so their tags get new positions. For example,
                    // after deleting position 1 out of 3, the old position 2 is rebound with tag
                    // 1.
                    NotifyItemRemoved(Position);
                    NotifyDataSetChanged();
                    break;
            }

        }
        public void ShowCaption(ImageClass Img)
        {
            BottomSheet = new Android.Support.Design.Widget.BottomSheetDialog(CurrentContext);
            // The handlers below close over this local, so each one dismisses its own dialog even
            // if a later ShowCaption replaces the BottomSheet field.
            var Sheet = BottomSheet;
            BottomSheet.SetContentView(Resource.Layout.addCaptionLayout);
            // AdjustResize shrinks the window so the sheet stays above the keyboard, and
            // StateHidden keeps the keyboard closed when the sheet opens.
            BottomSheet.Window.SetSoftInputMode(SoftInput.AdjustResize | SoftInput.StateHidden);
            var ChangeActions = BottomSheet.FindViewById<LinearLayout>(Resource.Id.changeActions);
            var ChangeDone = BottomSheet.FindViewById<LinearLayout>(Resource.Id.changeDone);
            var CloseDialog = BottomSheet.FindViewById<ImageView>(Resource.Id.closeDialog);

            CloseDialog.Click += delegate
            {
                BottomSheet.Dismiss();
            };
            // The box is kept in static App state so that OnActivityResult can fill it after the
            // template activity returns.
            App.CaptionEditText = BottomSheet.FindViewById<EditText>(Resource.Id.captionText);
            App.CaptionEditText.Text = Img.ImageCaption;

            var PickFromTemplate = BottomSheet.FindViewById<Button>(Resource.Id.pickFromTemplate);
            PickFromTemplate.Click += delegate
            {
                // Sets App.MessageType from CallTypeId: 100 becomes Incoming, 101 Outgoing and 102
                // Missed. Any other id leaves the previous App.MessageType unchanged.
                if (Img.CallTypeId == 100)
                    App.MessageType = "Incoming";
                else if (Img.CallTypeId == 101)
                    App.MessageType = "Outgoing";
                else if (Img.CallTypeId == 102)
                    App.MessageType = "Missed";

              

                // Request code 2100 is the value OnActivityResult checks before it writes into the
                // caption box.
                CurrentContext.StartActivityForResult(typeof(MessageTemplete), 2100);
            };
            var SaveCaption = BottomSheet.FindViewById<Button>(Resource.Id.saveCaption);
            SaveCaption.Click += async delegate
            {
                // Clears the caption in three places: the edit box, the in-memory image and the
                // IMAGECAPTION column of the matching IMAGES row.
                App.CaptionEditText.Text = "";
                Img.ImageCaption = App.CaptionEditText.Text;
                using (ContentValues Caption = new ContentValues())
                {
                    Caption.Put("IMAGECAPTION", "");
                    App.SmartDatabse.Sqldb.Update("IMAGES", Caption, "ID = ?", new string[] { Img.Id.ToString() });
                    // Swaps the action buttons for the confirmation view, waits 3000 ms without
                    // blocking the UI thread, and then closes this dialog.
                    ChangeActions.Visibility = ViewStates.Gone;
                    ChangeDone.Visibility = ViewStates.Visible;
                    await Task.Delay(3000);
                    Sheet.Dismiss();
                }
            };

            var SaveMsg = BottomSheet.FindViewById<Button>(Resource.Id.saveMsg);
            SaveMsg.Click += async delegate
            {
                // Copies the typed caption into the in-memory image and into the IMAGECAPTION
                // column of the IMAGES row with the same ID.
                Img.ImageCaption = App.CaptionEditText.Text;

                using (ContentValues Caption = new ContentValues())
                {
                    Caption.Put("IMAGECAPTION", App.CaptionEditText.Text);
                    App.SmartDatabse.Sqldb.Update("IMAGES", Caption, "ID = ?", new string[] { Img.Id.ToString() });
                    ChangeActions.Visibility = ViewStates.Gone;
                    ChangeDone.Visibility = ViewStates.Visible;
                    await Task.Delay(3000);
                    Sheet.Dismiss();
                }
            };

             BottomSheet.Show();
        }

        /// <summary>
        /// Acts only on request code 2100, and only if a caption box has been created. It replaces
        /// the box's text with the selected template.
        /// </summary>
        public void OnActivityResult(int requestCode, string SelectedText)
        {
            if (requestCode == 2100)
            {
                if (App.CaptionEditText != null)
                {
                    App.CaptionEditText.Text = SelectedText;

                 
                }
               
            }
        }

    }
}
