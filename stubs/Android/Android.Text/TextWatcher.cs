// Stand-in for Mono.Android's Android.Text editing surface: ITextWatcher, IEditable, the text-change event args and
// the input types an EditText accepts.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    /// <summary>Marks a span or watcher that is not copied with the text.</summary>
    public partial interface INoCopySpan
    {
    }

    public partial interface ITextWatcher : INoCopySpan
    {
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }

    /// <summary>Text that can be changed in place; changing it changes the view it belongs to.</summary>
    public partial interface IEditable : Java.Lang.ICharSequence
    {
        IEditable Append(char text);
        IEditable Append(string text);
        IEditable Append(Java.Lang.ICharSequence text);
        IEditable Insert(int where, string text);
        IEditable Delete(int st, int en);
        IEditable Replace(int st, int en, string text);
        void Clear();
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }

        public IEditable Editable { get; }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        MaskClass = 15,
        TextVariationUri = 16,
        TextVariationEmailAddress = 32,
        TextVariationPersonName = 96,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        MaskVariation = 4080,
        NumberVariationPassword = 16,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
    }

    /// <summary>A filter on what may be typed (InputFilter.LengthFilter for android:maxLength).</summary>
    public partial interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public partial interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public partial class InputFilter : Java.Lang.Object
    {
        public partial class LengthFilter : Java.Lang.Object, IInputFilter
        {
            public LengthFilter(int max) { Max = max; }

            public int Max { get; }

            /// <summary>What of the new text fits in the room left; null to keep it all.</summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                int keep = Max - (dest.Length() - (dend - dstart));
                if (keep <= 0)
                    return new Java.Lang.String("");
                if (keep >= end - start)
                    return null;
                return source.SubSequenceFormatted(start, start + keep);
            }
        }
    }

    public partial class TextUtils
    {
        /// <summary>Where a too-long line is cut with an ellipsis.</summary>
        public sealed partial class TruncateAt : Java.Lang.Object
        {
            TruncateAt(string name) { Name = name; }

            public string Name { get; }

            public static TruncateAt End { get; } = new TruncateAt("END");

            public override string ToString() => Name;
        }
    }
}
