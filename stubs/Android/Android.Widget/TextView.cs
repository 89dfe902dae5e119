// Stand-in for Mono.Android's Android.Widget.TextView and EditText: text, hint, error, input type and watchers; each
// change tells the watchers as Android does, and the device types into a field key by key.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
                ReadTextAttributes(attrs);
        }

        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void ReadTextAttributes(IAttributeSet attrs)
        {
            string ns = LayoutInflater.AndroidNamespace;
            string value = attrs.GetAttributeValue(ns, "text");
            if (value != null)
                text = Android.Content.Res.Resources.Resolve(value);
            value = attrs.GetAttributeValue(ns, "hint");
            if (value != null)
                Hint = Android.Content.Res.Resources.Resolve(value);
            value = attrs.GetAttributeValue(ns, "inputType");
            if (value != null)
                inputType = ParseInputType(value);
            int maxLength = attrs.GetAttributeIntValue(ns, "maxLength", -1);
            if (maxLength >= 0)
                filters = new IInputFilter[] { new InputFilter.LengthFilter(maxLength) };
            string[] sides = { "drawableLeft", "drawableTop", "drawableRight", "drawableBottom" };
            string[] relative = { "drawableStart", null, "drawableEnd", null };
            for (int i = 0; i < 4; i++)
            {
                int id = attrs.GetAttributeResourceValue(ns, sides[i], 0);
                if (id == 0 && relative[i] != null)
                    id = attrs.GetAttributeResourceValue(ns, relative[i], 0);
                compoundResources[i] = id;
            }
        }

        internal static InputTypes ParseInputType(string value)
        {
            var type = InputTypes.Null;
            foreach (var part in value.Split('|'))
            {
                // A name not in this list adds no bits here, though Android's inputType attribute
                // also knows others, such as textPostalAddress or textShortMessage.
                switch (part.Trim())
                {
                    case "text": type |= InputTypes.ClassText; break;
                    case "textCapCharacters": type |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
                    case "textCapWords": type |= InputTypes.ClassText | InputTypes.TextFlagCapWords; break;
                    case "textCapSentences": type |= InputTypes.ClassText | InputTypes.TextFlagCapSentences; break;
                    case "textMultiLine": type |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
                    case "textNoSuggestions": type |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
                    case "textUri": type |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
                    case "textEmailAddress": type |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
                    case "textPersonName": type |= InputTypes.ClassText | InputTypes.TextVariationPersonName; break;
                    case "textPassword": type |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
                    case "textVisiblePassword": type |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
                    case "number": type |= InputTypes.ClassNumber; break;
                    case "numberSigned": type |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
                    case "numberDecimal": type |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
                    case "numberPassword": type |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
                    case "phone": type |= InputTypes.ClassPhone; break;
                    case "datetime": case "date": case "time": type |= InputTypes.ClassDatetime; break;
                }
            }
            return type;
        }

        #region Text

        string text = "";
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        EditableText editable;

        /// <summary>The text shown; setting it tells the watchers.</summary>
        public virtual string Text
        {
            get => text;
            set => ReplaceText(0, text.Length, value ?? "", true);
        }

        /// <summary>The text as an editable that changes this view (Android's Editable of an EditText).</summary>
        public virtual IEditable EditableText => editable ?? (editable = new EditableText(this));

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        internal void Select(int start, int end)
        {
            if (start < 0 || start > text.Length || end < 0 || end > text.Length)
                throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            SelectionStart = Math.Min(start, end);
            SelectionEnd = Math.Max(start, end);
        }

        /// <summary>
        /// Puts replacement in place of text[start, end) and tells the watchers, as Android's text change does
        /// (before with the old text, on and after with the new). The cursor follows the change, or goes to the start when
        /// the whole text is set (as setText does).
        /// </summary>
        internal void ReplaceText(int start, int end, string replacement, bool selectStart)
        {
            string old = text;
            if (start < 0 || end > old.Length || start > end)
                throw new Java.Lang.IndexOutOfBoundsException("replace (" + start + " ... " + end + ") ends beyond length " + old.Length);
            int before = end - start, after = replacement.Length;
            var told = watchers.ToArray();
            var oldSequence = new Java.Lang.String(old);
            foreach (var watcher in told)
                watcher.BeforeTextChanged(oldSequence, start, before, after);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, start, before, after));
            text = old.Substring(0, start) + replacement + old.Substring(end);
            if (selectStart)
                SelectionStart = SelectionEnd = 0;
            else
            {
                SelectionStart = Shift(SelectionStart, start, end, after);
                SelectionEnd = Shift(SelectionEnd, start, end, after);
            }
            // Here the view's own OnTextChanged runs before the watchers hear the change.
            // Android's TextView calls its watchers' onTextChanged first and its own onTextChanged
            // after them.
            OnTextChanged(new Java.Lang.String(text), start, before, after);
            var newSequence = new Java.Lang.String(text);
            foreach (var watcher in told)
                watcher.OnTextChanged(newSequence, start, before, after);
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, start, before, after));
            foreach (var watcher in told)
                watcher.AfterTextChanged(EditableText);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(EditableText));
        }

        /// <summary>Where a cursor goes when text[start, end) becomes after characters: one at the change point moves past an insertion.</summary>
        static int Shift(int position, int start, int end, int after)
        {
            if (position == start && start == end)
                return start + after;
            if (position < start)
                return position;
            if (position >= end)
                return position - (end - start) + after;
            return start + after;
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            // Null and a watcher already in the list are ignored here. Android's
            // addTextChangedListener adds every watcher it is given, so there a watcher added
            // twice hears each change twice.
            if (watcher != null && !watchers.Contains(watcher))
                watchers.Add(watcher);
        }

        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        #endregion

        #region Hint, error, input

        public virtual string Hint { get; set; }

        string error;
        bool errorWasChanged;

        /// <summary>The error shown on the field (null when none).</summary>
        public string Error
        {
            get => error;
            set => SetError(value, null);
        }

        /// <summary>Shows an error on the field (the icon is the theme's; none is drawn); null or "" clears it.</summary>
        public virtual void SetError(string error, Drawable icon)
        {
            this.error = string.IsNullOrEmpty(error) ? null : error;
            errorWasChanged = true;
        }


        InputTypes inputType;

        public virtual InputTypes InputType
        {
            get => inputType;
            // Setting the input type here only stores it. Android's setInputType also changes the
            // key listener, the password transformation and whether the field is single-line.
            set => inputType = value;
        }

        IInputFilter[] filters = new IInputFilter[0];

        /// <summary>
        /// The device types characters at the cursor as a keyboard does: each key is one change the watchers hear,
        /// keys the input type refuses are not typed, and an error shown on the field goes (as typing clears it).
        /// Returns the text after.
        /// </summary>
        public string Type(string keys)
        {
            foreach (char key in keys ?? "")
            {
                if (key == '\b')
                {
                    PressDelete();
                    continue;
                }
                if (!Accepts(key))
                    continue;
                errorWasChanged = false;
                int start = SelectionStart, end = SelectionEnd;
                string insert = key.ToString();
                foreach (var filter in filters)
                {
                    var kept = filter.FilterFormatted(new Java.Lang.String(insert), 0, insert.Length, new Spanned(text), start, end);
                    if (kept != null)
                        insert = kept.ToString();
                }
                if (insert.Length == 0 && start == end)
                    continue;
                if ((inputType & InputTypes.TextFlagCapCharacters) != 0 && (inputType & InputTypes.MaskClass) == InputTypes.ClassText)
                    insert = insert.ToUpperInvariant();
                SelectionStart = start;
                SelectionEnd = end;
                ReplaceText(start, end, insert, false);
                HideErrorIfUnchanged();
            }
            return text;
        }

        /// <summary>The delete key: removes the selection, or the character before the cursor.</summary>
        public void PressDelete()
        {
            errorWasChanged = false;
            int start = SelectionStart, end = SelectionEnd;
            if (start == end)
            {
                if (start == 0)
                    return;
                start--;
            }
            SelectionStart = start;
            SelectionEnd = end;
            ReplaceText(start, end, "", false);
            HideErrorIfUnchanged();
        }

        /// <summary>The device clears the field as a user does: the whole text selected and deleted.</summary>
        public void ClearTyped()
        {
            if (text.Length == 0)
                return;
            SelectionStart = 0;
            SelectionEnd = text.Length;
            PressDelete();
        }

        void HideErrorIfUnchanged()
        {
            if (error != null && !errorWasChanged)
                SetError((string)null, null);
        }

        /// <summary>Whether the keyboard of the field's input type types the character.</summary>
        bool Accepts(char key)
        {
            switch (inputType & InputTypes.MaskClass)
            {
                case InputTypes.ClassNumber:
                    if (char.IsDigit(key))
                        return true;
                    if (key == '-' && (inputType & InputTypes.NumberFlagSigned) != 0)
                        return true;
                    return key == '.' && (inputType & InputTypes.NumberFlagDecimal) != 0;
                case InputTypes.ClassPhone:
                    return char.IsDigit(key) || "+*#(),-./ N;".IndexOf(key) >= 0;
                case InputTypes.ClassDatetime:
                    return char.IsDigit(key) || "/-.: ".IndexOf(key) >= 0;
                default:
                    if (key == '\n')
                        return (inputType & InputTypes.TextFlagMultiLine) != 0 || inputType == InputTypes.Null && MaxLines != 1;
                    return true;
            }
        }

        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string value;
            public Spanned(string value) { this.value = value; }
            public int Length() => value.Length;
            public char CharAt(int index) => value[index];
            public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(value.Substring(start, end - start));
            public override string ToString() => value;
            public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
        }

        #endregion

        #region Look

        int maxLines = int.MaxValue;

        public int MaxLines => maxLines;

        public virtual void SetMaxLines(int maxLines) => this.maxLines = maxLines;

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public bool CursorVisible { get; private set; } = true;

        public void SetCursorVisible(bool visible) => CursorVisible = visible;

        readonly int[] compoundResources = new int[4];
        readonly Drawable[] compound = new Drawable[4];

        /// <summary>The drawables left, top, right and bottom of the text (null where there is none).</summary>
        public Drawable[] GetCompoundDrawables()
        {
            var result = new Drawable[4];
            for (int i = 0; i < 4; i++)
            {
                if (compound[i] == null && compoundResources[i] != 0)
                {
                    compound[i] = Drawable.FromResource(Context, compoundResources[i]);
                    if (compound[i].IntrinsicWidth > 0)
                        compound[i].SetBounds(0, 0, compound[i].IntrinsicWidth, compound[i].IntrinsicHeight);
                }
                result[i] = compound[i];
            }
            return result;
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            int[] ids = { left, top, right, bottom };
            for (int i = 0; i < 4; i++)
            {
                compoundResources[i] = ids[i];
                compound[i] = null;
            }
        }

        #endregion

        public override string ToString() => base.ToString() + " \"" + text + "\"";
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { MakeEditable(); }

        public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            MakeEditable();
            if (attrs != null)
            {
                Focusable = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "focusable", true);
                FocusableInTouchMode = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "focusableInTouchMode", Focusable);
            }
        }

        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void MakeEditable()
        {
            Focusable = true;
            FocusableInTouchMode = true;
            Clickable = true;
            if (InputType == InputTypes.Null)
                InputType = InputTypes.ClassText;
        }

        /// <summary>A tap puts the cursor at the end of the text and the keyboard up once the field has the focus.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            bool handled = base.OnTouchEvent(e);
            if (e.Action == MotionEventActions.Up && IsFocused && Enabled)
            {
                // A tap here always puts the cursor at the end of the text, whereas Android places
                // it at the character nearest the touch.
                Select(Text.Length, Text.Length);
                Android.Views.InputMethods.InputMethodManager.Instance.ShowSoftInput(this, Android.Views.InputMethods.ShowFlags.Implicit);
            }
            return handled;
        }

        public void SetSelection(int index) => Select(index, index);

    }

    /// <summary>The text of a TextView as an IEditable: each change is a change of the view's text.</summary>
    sealed class EditableText : Java.Lang.Object, IEditable, ISpanned
    {
        readonly TextView view;

        public EditableText(TextView view) { this.view = view; }

        public int Length() => view.Text.Length;

        public char CharAt(int index) => view.Text[index];

        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(view.Text.Substring(start, end - start));

        public override string ToString() => view.Text;

        public IEnumerator<char> GetEnumerator() => view.Text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => view.Text.GetEnumerator();

        public IEditable Append(char text) => Replace(Length(), Length(), text.ToString());

        public IEditable Append(string text) => Replace(Length(), Length(), text ?? "");

        public IEditable Append(Java.Lang.ICharSequence text) => Append(text?.ToString());

        public IEditable Insert(int where, string text) => Replace(where, where, text ?? "");

        public IEditable Delete(int st, int en) => Replace(st, en, "");

        public IEditable Replace(int st, int en, string text)
        {
            view.ReplaceText(st, en, text ?? "", false);
            return this;
        }

        public void Clear() => Replace(0, Length(), "");
    }
}
