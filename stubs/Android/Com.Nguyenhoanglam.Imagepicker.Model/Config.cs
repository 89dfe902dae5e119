// Stand-in for the image picker's Com.Nguyenhoanglam.Imagepicker.Model.Config: the picker's settings, its request code
// and the extra its result comes in.
using System.Collections.Generic;
using Android.OS;

namespace Com.Nguyenhoanglam.Imagepicker.Model
{
    public partial class Config : Java.Lang.Object, IParcelable
    {
        /// <summary>The request code the picker's result comes back with.</summary>
        public const int RcPickImages = 100;

        public const string ExtraConfig = "ImagePickerConfig";

        /// <summary>The extra holding the picked images (a list of Image).</summary>
        public const string ExtraImages = "ImagePickerImages";

        public string ToolbarColor { get; set; }

        public string SavePath { get; set; }

        public string FolderTitle { get; set; }

        public string ImageTitle { get; set; }

        public bool IsMultipleMode { get; set; }

        public bool IsShowCamera { get; set; }

        public bool IsCameraOnly { get; set; }

        public List<Image> SelectedImages { get; set; } = new List<Image>();

        public int RequestCode { get; set; } = RcPickImages;
    }
}
