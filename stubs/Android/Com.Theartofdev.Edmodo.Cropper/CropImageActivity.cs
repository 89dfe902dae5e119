// Stand-in for the Edmodo cropper's Com.Theartofdev.Edmodo.Cropper.CropImageActivity: the user picks a gallery picture
// (the device's pick), the cropper keeps all of it upright and returns a JPEG copy in the app's cache folder.
using System;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;

namespace Com.Theartofdev.Edmodo.Cropper
{
    [Android.Runtime.Register("com.theartofdev.edmodo.cropper.CropImageActivity")]
    public partial class CropImageActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var bundle = Intent?.Extras?.GetValue(CropImage.CropImageExtraBundle) as Bundle;
            var options = bundle?.GetValue(CropImage.CropImageExtraOptions) as CropImageOptions ?? new CropImageOptions();
            // The library's chooser shows the gallery and the user picks one picture.
            var picked = Device.PickFromGallery(false).FirstOrDefault();
            if (picked == null)
            {
                SetResult(Result.Canceled);
                Finish();
                return;
            }
            var result = Crop(picked.Uri, picked.Path, options);
            var data = new Intent();
            data.PutExtra(CropImage.CropImageExtraResult, result);
            SetResult(result.IsSuccessful ? Result.Ok : (Result)CropImage.CropImageActivityResultErrorCode, data);
            Finish();
        }

        /// <summary>The whole picture turned upright by its EXIF orientation, written to cache/cropped*.jpg.</summary>
        CropImage.ActivityResult Crop(Android.Net.Uri source, string path, CropImageOptions options)
        {
            try
            {
                var bitmap = BitmapFactory.DecodeFile(path);
                if (bitmap == null)
                    throw new Java.Lang.RuntimeException("Failed to load sampled bitmap: " + source);
                int rotation = ExifInterface.Degrees(new ExifInterface(path).GetAttribute(ExifInterface.TagOrientation));
                var whole = new Rect(0, 0, bitmap.Width, bitmap.Height);
                bitmap = bitmap.Rotated(rotation);
                string cache = System.IO.Path.Combine(FilesDir.Parent, "cache");
                Directory.CreateDirectory(cache);
                string file = System.IO.Path.Combine(cache, "cropped" + Guid.NewGuid().ToString("N").Substring(0, 10) + ".jpg");
                using (var stream = new FileStream(file, FileMode.Create))
                    bitmap.Compress(options.OutputCompressFormat, options.OutputCompressQuality, stream);
                var uri = Android.Net.Uri.Parse("file://" + string.Join("/", file.Split('/').Select(Android.Net.Uri.Encode)));
                return new CropImage.ActivityResult(source, uri, null, whole, rotation);
            }
            catch (Exception e)
            {
                return new CropImage.ActivityResult(source, null, e as Java.Lang.Exception ?? new Java.Lang.Exception(e.Message, e), null, 0);
            }
        }
    }
}
