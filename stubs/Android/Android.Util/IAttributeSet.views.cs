// Stand-in for Mono.Android's Android.Util.IAttributeSet: the attributes of a layout element a view reads when made.
namespace Android.Util
{
    public partial interface IAttributeSet
    {
        /// <summary>The raw text of an attribute ("@string/x", "match_parent", "true"), null when absent.</summary>
        string GetAttributeValue(string namespaceURI, string name);

        int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);

        bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);

        int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);

        float GetAttributeFloatValue(string namespaceURI, string attribute, float defaultValue);
    }
}
