// Stand-in for the phone's gallery as pickers show it: the media store's pictures (see AddGalleryPicture) and which of
// them the user picks when a picker (the cropper, the image picker) shows them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android
{
    public static partial class Device
    {
        public partial class GalleryPicture
        {
            /// <summary>The picture's id in the media store (_ID).</summary>
            public long Id;
            /// <summary>Its content Uri (content://media/external/images/media/id).</summary>
            public Android.Net.Uri Uri;
            /// <summary>The file on shared storage.</summary>
            public string Path;
            public string Name => System.IO.Path.GetFileName(Path);
            public override string ToString() => Id + " " + Name;
        }

        static readonly List<GalleryPicture> nextPick = new List<GalleryPicture>();
        static readonly bool galleryPickHooked = HookGalleryPick();

        static bool HookGalleryPick()
        {
            Reset += () =>
            {
                lock (Gate) nextPick.Clear();
            };
            return true;
        }

        /// <summary>The gallery's pictures, oldest first.</summary>
        public static List<GalleryPicture> Gallery
        {
            get
            {
                var list = new List<GalleryPicture>();
                var rows = Android.Content.PhoneStore.Select("SELECT _id, _data FROM images ORDER BY _id");
                for (bool more = rows.MoveToFirst(); more; more = rows.MoveToNext())
                {
                    long id = rows.GetLong(0);
                    list.Add(new GalleryPicture { Id = id, Uri = Android.Net.Uri.Parse("content://media/external/images/media/" + id), Path = rows.GetString(1) });
                }
                rows.Close();
                return list;
            }
        }

        /// <summary>A gallery picture by id, file name or path; null when there is none.</summary>
        public static GalleryPicture FindPicture(string idNameOrPath)
        {
            return Gallery.LastOrDefault(p => p.Id.ToString() == idNameOrPath || p.Name == idNameOrPath || p.Path == idNameOrPath
                || p.Uri.ToString() == idNameOrPath || (System.IO.File.Exists(idNameOrPath) && System.IO.Path.GetFullPath(idNameOrPath) == System.IO.Path.GetFullPath(p.Path)));
        }

        /// <summary>What the user picks in the next picker: gallery pictures by id, file name or path, in that order.</summary>
        public static void PickPictures(params string[] idsNamesOrPaths)
        {
            var pictures = new List<GalleryPicture>();
            foreach (var one in idsNamesOrPaths)
                pictures.Add(FindPicture(one) ?? throw new ArgumentException("No gallery picture " + one));
            lock (Gate)
            {
                nextPick.Clear();
                nextPick.AddRange(pictures);
            }
        }

        /// <summary>
        /// The user picks in a picker showing the gallery: the pictures PickPictures named, else the newest one. None
        /// (the user backs out) when the gallery is empty. A single-picture picker takes the first.
        /// </summary>
        public static List<GalleryPicture> PickFromGallery(bool multiple)
        {
            var gallery = Gallery;
            var picked = new List<GalleryPicture>();
            lock (Gate)
            {
                if (nextPick.Count > 0)
                    picked.AddRange(multiple ? nextPick : nextPick.Take(1));
                else if (gallery.Count > 0)
                    picked.Add(gallery[gallery.Count - 1]);
                nextPick.Clear();
            }
            Logger?.Invoke("gallery pick: " + (picked.Count == 0 ? "none" : string.Join(", ", picked)));
            return picked;
        }
    }
}
