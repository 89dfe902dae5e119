// Stand-in for Mono.Android's Android.Text.TextUtils: the string splitter the app walks settings with.
namespace Android.Text
{
    public partial class TextUtils : Java.Lang.Object
    {
        public partial class SimpleStringSplitter : Java.Lang.Object
        {
            readonly char delimiter;
            string text = "";
            int position;

            public SimpleStringSplitter(char delimiter) { this.delimiter = delimiter; }

            public void SetString(string @string)
            {
                // Null becomes empty here; Android's SetString throws NullPointerException on
                // null.
                text = @string ?? "";
                position = 0;
            }

            public bool HasNext => position < text.Length;

            public string Next()
            {
                int end = text.IndexOf(delimiter, position);
                if (end < 0)
                    end = text.Length;
                string part = text.Substring(position, end - position);
                position = end + 1;
                return part;
            }
        }
    }
}
