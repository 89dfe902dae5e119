// Stand-in for the image picker's Com.Nguyenhoanglam.Imagepicker.UI.Imagepicker.ImagePickerActivity: shows the device's
// gallery with the already selected images ticked; the user's pick (the device's) is added and all are returned.
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Com.Nguyenhoanglam.Imagepicker.Model;

namespace Com.Nguyenhoanglam.Imagepicker.UI.Imagepicker
{
    [Android.Runtime.Register("com.nguyenhoanglam.imagepicker.ui.imagepicker.ImagePickerActivity")]
    public partial class ImagePickerActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var config = Intent?.Extras?.GetValue(Config.ExtraConfig) as Config ?? new Config();
            // Camera only opens the camera, which the stand-in phone has none of: the user comes back with nothing.
            var picked = config.IsCameraOnly ? new List<Device.GalleryPicture>() : Device.PickFromGallery(config.IsMultipleMode);
            if (picked.Count == 0)
            {
                SetResult(Result.Canceled);
                Finish();
                return;
            }
            var images = config.IsMultipleMode ? new List<Image>(config.SelectedImages) : new List<Image>();
            foreach (var picture in picked)
                if (!images.Any(i => i.Id == picture.Id))
                    images.Add(new Image(picture.Id, picture.Name, picture.Path));
            var data = new Intent();
            data.PutParcelableArrayListExtra(Config.ExtraImages, images.Cast<IParcelable>().ToList());
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
