// Stand-in for Mono.Android's Android.Content.ClipboardManager and ClipData: the device's clipboard.
using System.Collections.Generic;

namespace Android.Content
{
    public partial class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        /// <summary>
        /// The MIME types are dropped, and this clip has no description. Android keeps them in the
        /// clip's ClipDescription.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            items.Add(item);
        }

        public string Label { get; }

        public int ItemCount => items.Count;

        public Item GetItemAt(int index) => items[index];

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new[] { "text/plain" }, new Item(text));

        public partial class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }

            public string Text { get; }
        }
    }

    public partial class ClipboardManager : Java.Lang.Object
    {
        public partial interface IOnPrimaryClipChangedListener
        {
            void OnPrimaryClipChanged();
        }

        static readonly List<IOnPrimaryClipChangedListener> listeners = new List<IOnPrimaryClipChangedListener>();
        static ClipData clip;
        static string clipText;

        static ClipboardManager()
        {
            Device.ClipboardChanged += Changed;
            Device.Reset += () => { lock (listeners) listeners.Clear(); clip = null; clipText = null; };
        }

        /// <summary>The listeners hear of a change on the main thread.</summary>
        static void Changed()
        {
            List<IOnPrimaryClipChangedListener> now;
            lock (listeners) now = new List<IOnPrimaryClipChangedListener>(listeners);
            foreach (var listener in now)
                Device.Post(listener.OnPrimaryClipChanged);
        }

        public ClipData PrimaryClip
        {
            get
            {
                string text = Device.ClipboardText;
                if (text == null)
                    return null;
                // The device's clip when the app's own is not what the clipboard holds (copied by the user or another app).
                if (clip == null || clipText != text)
                    return ClipData.NewPlainText("", text);
                return clip;
            }
            set
            {
                // Null is taken here and clears the clipboard, where Android throws on a null
                // clip. Only the first item's text reaches the device's clipboard.
                clip = value;
                clipText = value != null && value.ItemCount > 0 ? value.GetItemAt(0).Text : null;
                Device.ClipboardText = clipText;
            }
        }

        public bool HasPrimaryClip => Device.ClipboardText != null;

        /// <summary>The clipboard's text (the first item of the clip), null when empty.</summary>
        public string Text
        {
            get => Device.ClipboardText;
            set => PrimaryClip = ClipData.NewPlainText("", value);
        }

        public void AddPrimaryClipChangedListener(IOnPrimaryClipChangedListener what)
        {
            lock (listeners) listeners.Add(what);
        }

        public void RemovePrimaryClipChangedListener(IOnPrimaryClipChangedListener what)
        {
            lock (listeners) listeners.Remove(what);
        }
    }

    public abstract partial class Context
    {
        static readonly bool clipboardRegistered = RegisterSystemService(ClipboardService, c => new ClipboardManager());
    }
}
