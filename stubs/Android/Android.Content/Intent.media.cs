// Stand-in for Mono.Android's Android.Content.Intent.GetParcelableArrayListExtra: the list extra a picker returns.
namespace Android.Content
{
    public partial class Intent
    {
        /// <summary>The list of parcelables under the name (as PutParcelableArrayListExtra stored it), null when none.</summary>
        public System.Collections.IList GetParcelableArrayListExtra(string name) => Extras?.GetValue(name) as System.Collections.IList;
    }
}
