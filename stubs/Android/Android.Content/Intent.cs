// Stand-in for Mono.Android's Android.Content.Intent, IntentFilter, ComponentName and ActivityNotFoundException: what
// the app asks the device to start or broadcast, with its extras.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
        ClearTask = 0x00008000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionCallButton = "android.intent.action.CALL_BUTTON";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionCloseSystemDialogs = "android.intent.action.CLOSE_SYSTEM_DIALOGS";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";

        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle extras;
        readonly List<string> categories = new List<string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>An explicit intent for a component of the app.</summary>
        public Intent(Context packageContext, System.Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent o)
        {
            // A null intent gives an empty one here, whereas Android's copy constructor throws
            // NullPointerException.
            if (o == null)
                return;
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Package = o.Package;
            Component = o.Component;
            Flags = o.Flags;
            categories.AddRange(o.categories);
            if (o.extras != null)
                extras = new Bundle(o.extras);
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public string Package { get; private set; }

        public ComponentName Component { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// This is a copy, so adding to it leaves the intent unchanged, unlike Android, whose
        /// getCategories hands back the intent's own set.
        /// </summary>
        public ICollection<string> Categories => categories.Count == 0 ? null : new List<string>(categories);

        /// <summary>A copy of the extras, null when there are none (as Android gives them).</summary>
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }

        public Intent SetType(string type) { Type = type; Data = null; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent SetComponent(ComponentName component) { Component = component; return this; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
                categories.Add(category);
            return this;
        }

        #region Extras

        Intent Put(string name, object value)
        {
            if (extras == null)
                extras = new Bundle();
            extras.PutValue(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            if (this.extras == null)
                this.extras = new Bundle();
            this.extras.PutAll(extras);
            return this;
        }

        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value == null ? null : new List<string>(value));

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, value == null ? null : new List<IParcelable>(value));

        public bool HasExtra(string name) => extras != null && extras.ContainsKey(name);

        public string GetStringExtra(string name) => extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);

        public IList<string> GetStringArrayListExtra(string name) => extras?.GetValue(name) as IList<string>;

        #endregion

        /// <summary>The system's chooser around an intent ("Share with..."): the device records the target.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            // Unlike Android's createChooser, this does not carry the target's Uri grant flags or
            // its clip data over to the chooser.
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null)
                chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>Whether two intents are the same for intent resolution (action, data, type, package, component,
        /// categories); extras do not count. PendingIntents are matched this way.</summary>
        public bool FilterEquals(Intent other)
        {
            if (other == null)
                return false;
            return Action == other.Action && Equals(Data, other.Data) && Type == other.Type && Package == other.Package &&
                   Equals(Component, other.Component) && categories.OrderBy(c => c).SequenceEqual(other.categories.OrderBy(c => c));
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (categories.Count > 0) parts.Add("cat=[" + string.Join(",", categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Package != null) parts.Add("pkg=" + Package);
            if (Component != null) parts.Add("cmp=" + Component.FlattenToShortString());
            if (extras != null && !extras.IsEmpty) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }

        /// <summary>ToString with the extras written out (what the device records for an intent).</summary>
        public string Describe()
        {
            string text = ToString();
            if (extras == null || extras.IsEmpty)
                return text;
            var parts = new List<string>();
            foreach (var key in extras.KeySet())
            {
                object value = extras.GetValue(key);
                string shown = value is Intent i ? i.Describe()
                    : value is System.Collections.IEnumerable list && !(value is string) ? "[" + string.Join(", ", list.Cast<object>()) + "]"
                    : value?.ToString() ?? "null";
                parts.Add(key + "=" + shown);
            }
            return text.Replace(" (has extras) }", " }") + " extras={" + string.Join(", ", parts) + "}";
        }
    }

    public sealed partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            // A class name that starts with a dot is joined to the package here, and null names
            // are accepted, unlike Android's constructor, which stores the class name as given and
            // throws NullPointerException on null.
            ClassName = cls != null && cls.StartsWith(".") ? pkg + cls : cls;
        }

        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName ?? Device.PackageName, Java.Lang.Class.JavaName(cls))
        {
            ManagedType = cls;
        }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls.Type)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The app's class the component is, when known.</summary>
        public Type ManagedType { get; private set; }

        public string ShortClassName => ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName;

        public string FlattenToString() => PackageName + "/" + ClassName;

        public string FlattenToShortString() => PackageName + "/" + ShortClassName;

        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;

        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();

        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action) { AddAction(action); }

        public void AddAction(string action)
        {
            if (action != null && !actions.Contains(action))
                actions.Add(action);
        }

        public void AddCategory(string category)
        {
            if (!categories.Contains(category))
                categories.Add(category);
        }

        public bool HasAction(string action) => action != null && actions.Contains(action);

        /// <summary>Whether an intent passes the filter: its action is listed and every category it has is too.</summary>
        public bool Matches(Intent intent)
        {
            // The intent's data and type are not tested here, unlike Android's IntentFilter.match,
            // which also checks them against the filter's schemes, authorities, paths and types.
            if (!HasAction(intent.Action))
                return false;
            var wanted = intent.Categories;
            if (wanted != null)
                foreach (var category in wanted)
                    if (!categories.Contains(category))
                        return false;
            return true;
        }
    }

    public partial class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string name) : base(name) { }
    }
}
