// Stand-in for the image picker's Com.Nguyenhoanglam.Imagepicker.UI.Imagepicker.ImagePicker: the builder that sets the
// picker up and starts it for a result.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Com.Nguyenhoanglam.Imagepicker.Model;

namespace Com.Nguyenhoanglam.Imagepicker.UI.Imagepicker
{
    public partial class ImagePicker : Java.Lang.Object
    {
        ImagePicker() { }

        public static Builder With(Activity activity) => new Builder(activity);

        public partial class Builder : Java.Lang.Object
        {
            readonly Activity activity;
            readonly Config config = new Config();

            internal Builder(Activity activity) { this.activity = activity; }

            public Builder SetToolbarColor(string toolbarColor) { config.ToolbarColor = toolbarColor; return this; }

            public Builder SetSavePath(string path) { config.SavePath = path; return this; }

            public Builder SetFolderTitle(string folderTitle) { config.FolderTitle = folderTitle; return this; }

            public Builder SetImageTitle(string imageTitle) { config.ImageTitle = imageTitle; return this; }

            public Builder SetMultipleMode(bool isMultipleMode) { config.IsMultipleMode = isMultipleMode; return this; }

            public Builder SetShowCamera(bool isShowCamera) { config.IsShowCamera = isShowCamera; return this; }

            public Builder SetCameraOnly(bool isCameraOnly) { config.IsCameraOnly = isCameraOnly; return this; }

            public Builder SetSelectedImages(IList<Image> selectedImages)
            {
                config.SelectedImages = selectedImages == null ? new List<Image>() : new List<Image>(selectedImages);
                return this;
            }

            public Builder SetRequestCode(int requestCode) { config.RequestCode = requestCode; return this; }

            /// <summary>Opens the picker; the picked images come back to the activity's OnActivityResult.</summary>
            public void Start()
            {
                Android.Device.MergeLibraryActivity(typeof(ImagePickerActivity));
                var intent = new Intent(activity, typeof(ImagePickerActivity));
                intent.PutExtra(Config.ExtraConfig, config);
                activity.StartActivityForResult(intent, config.RequestCode);
            }
        }
    }
}
