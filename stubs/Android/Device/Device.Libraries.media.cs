// Stand-in for the manifest merger: the activities the image libraries (the cropper, the image picker) declare in their
// own manifests join the app's components when the app starts them.
using System;
using System.Linq;

namespace Android
{
    public static partial class Device
    {
        /// <summary>Declares a library's activity among the app's components unless the app's manifest already does.</summary>
        internal static void MergeLibraryActivity(Type activityType)
        {
            var list = Components;
            lock (list)
                if (!list.Any(c => c.Type == activityType))
                    list.Add(new Component { Kind = "activity", Type = activityType, Name = Java.Lang.Class.JavaName(activityType) });
        }
    }
}
