// Stand-in for Mono.Android's Android.Views.LayoutInflater: builds views from the app's Resources/layout XML, element
// names mapped to stand-in or app classes (android.support.v7.widget.X -> Android.Support.V7.Widget.X), ids via Resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context)
        {
            if (context == null)
                throw new Java.Lang.NullPointerException("context must not be null");
            return new LayoutInflater(context);
        }

        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);

        #region Hooks for other parts of the stand-in

        /// <summary>
        /// Handlers for elements that are not views, by element name: given the inflater, the group being filled and
        /// the element's attributes, they add what the element stands for. Checked before the built-in ones
        /// (include, merge, requestFocus, tag).
        /// </summary>
        public static readonly Dictionary<string, Action<LayoutInflater, ViewGroup, IAttributeSet>> ElementHandlers
            = new Dictionary<string, Action<LayoutInflater, ViewGroup, IAttributeSet>>();

        /// <summary>Makers of views for element names the class rules do not find, by element name.</summary>
        public static readonly Dictionary<string, Func<Context, IAttributeSet, View>> ViewFactories
            = new Dictionary<string, Func<Context, IAttributeSet, View>>();

        /// <summary>Told of each view made from XML, after its children are in.</summary>
        public static event Action<View, IAttributeSet> ViewInflated;

        #endregion

        #region Inflating

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var builtIn = BuiltInLayout(resource);
            if (builtIn != null)
                return Finish(builtIn, root, attachToRoot, null);
            var element = LoadXml(resource, "layout", out string name);
            return Inflate(element, root, attachToRoot, name);
        }

        View Inflate(XElement element, ViewGroup root, bool attachToRoot, string layoutName)
        {
            var attrs = new XmlAttributeSet(element, layoutName);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root, layoutName);
                return root;
            }
            var view = CreateViewFromElement(element, attrs, root?.Context ?? Context);
            ViewGroup.LayoutParams @params = root?.GenerateLayoutParams(attrs);
            if (view is ViewGroup group)
                InflateChildren(element, group, layoutName);
            FinishInflate(view, attrs);
            return Finish(view, root, attachToRoot, @params);
        }

        static View Finish(View view, ViewGroup root, bool attachToRoot, ViewGroup.LayoutParams @params)
        {
            if (root != null && @params == null)
                @params = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (root != null && attachToRoot)
            {
                root.AddView(view, @params);
                return root;
            }
            if (@params != null)
                view.LayoutParameters = @params;
            return view;
        }

        void InflateChildren(XElement parentElement, ViewGroup parent, string layoutName)
        {
            foreach (var element in parentElement.Elements())
            {
                var attrs = new XmlAttributeSet(element, layoutName);
                string name = element.Name.LocalName;
                if (ElementHandlers.TryGetValue(name, out var handler))
                {
                    handler(this, parent, attrs);
                    continue;
                }
                switch (name)
                {
                    case "requestFocus":
                        // Focusability is forced on here, and also for a view that holds a
                        // requestFocus element; Android only asks for focus and leaves
                        // focusability as declared.
                        parent.Focusable = true;
                        parent.FocusableInTouchMode = true;
                        parent.RequestFocus();
                        continue;
                    case "tag":
                        int key = ResolveId(attrs.GetAttributeValue(AndroidNamespace, "id"));
                        parent.SetTag(key, Resources.Resolve(attrs.GetAttributeValue(AndroidNamespace, "value")));
                        continue;
                    case "include":
                        Include(parent, attrs);
                        continue;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                }
                var view = CreateViewFromElement(element, attrs, parent.Context ?? Context);
                var @params = parent.GenerateLayoutParams(attrs);
                if (view is ViewGroup group)
                    InflateChildren(element, group, layoutName);
                else if (element.Elements().Any(e => e.Name.LocalName != "requestFocus" && e.Name.LocalName != "tag"))
                    throw new InflateException("Binary XML file in layout " + layoutName + ": " + view.GetType().Name + " cannot hold child views");
                bool requestsFocus = element.Elements().Any(e => e.Name.LocalName == "requestFocus");
                if (requestsFocus)
                {
                    view.Focusable = true;
                    view.FocusableInTouchMode = true;
                }
                parent.AddView(view, @params);
                if (requestsFocus)
                    view.RequestFocus();
                // Android runs the finish-inflate step before it adds the child to its parent;
                // here it comes after AddView, and Include does the same.
                FinishInflate(view, attrs);
            }
        }

        /// <summary>An &lt;include layout="@layout/x"/&gt;: the layout's views go in, with the include's id and layout params.</summary>
        void Include(ViewGroup parent, XmlAttributeSet attrs)
        {
            string layout = attrs.GetAttributeValue(null, "layout");
            int layoutId = ResolveResource(layout);
            if (layoutId == 0)
                throw new InflateException("You must specify a valid layout reference. The layout ID " + layout + " is not valid.");
            var element = LoadXml(layoutId, "layout", out string name);
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(element, parent, name);
                return;
            }
            var includedAttrs = new XmlAttributeSet(element, name);
            var view = CreateViewFromElement(element, includedAttrs, parent.Context ?? Context);
            ViewGroup.LayoutParams @params = attrs.GetAttributeValue(AndroidNamespace, "layout_width") != null
                ? parent.GenerateLayoutParams(attrs)
                : parent.GenerateLayoutParams(includedAttrs);
            if (view is ViewGroup group)
                InflateChildren(element, group, name);
            string id = attrs.GetAttributeValue(AndroidNamespace, "id");
            if (id != null)
                view.Id = ResolveId(id);
            switch (attrs.GetAttributeValue(AndroidNamespace, "visibility"))
            {
                case "visible": view.Visibility = ViewStates.Visible; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            parent.AddView(view, @params);
            FinishInflate(view, includedAttrs);
        }

        static void FinishInflate(View view, IAttributeSet attrs)
        {
            view.PerformFinishInflate();
            ViewInflated?.Invoke(view, attrs);
        }

        /// <summary>Makes the view an element names, with its attributes.</summary>
        View CreateViewFromElement(XElement element, XmlAttributeSet attrs, Context context)
        {
            string name = element.Name.LocalName;
            if (name == "view")
                name = attrs.GetAttributeValue(null, "class") ?? name;
            try
            {
                return CreateView(context, name, attrs);
            }
            catch (InflateException)
            {
                throw;
            }
            catch (Exception e)
            {
                var cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                throw new InflateException("Binary XML file line #" + attrs.LineNumber + " in layout " + attrs.LayoutName + ": Error inflating class " + name + ": " + cause.Message, cause);
            }
        }

        /// <summary>Makes the view of a class name (plain or Java), as the inflater does for an element.</summary>
        public View CreateView(string name, IAttributeSet attrs) => CreateView(Context, name, attrs);

        static View CreateView(Context context, string name, IAttributeSet attrs)
        {
            if (ViewFactories.TryGetValue(name, out var factory))
                return factory(context, attrs);
            var type = ViewClass(name);
            if (type == null)
                throw new InflateException("Binary XML file: Error inflating class " + name + ": no stand-in class " + string.Join(" or ", CandidateNames(name)));
            var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            if (withAttrs != null)
                return (View)withAttrs.Invoke(new object[] { context, attrs });
            // Android inflation needs the (Context, IAttributeSet) constructor and fails without
            // it; here a (Context) one is used as well, and the element's attributes then go
            // unread.
            var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
            if (plain == null)
                throw new InflateException("Binary XML file: Error inflating class " + name + ": " + type.FullName + " has no (Context, IAttributeSet) or (Context) constructor");
            return (View)plain.Invoke(new object[] { context });
        }

        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

        /// <summary>The stand-in or app class an element name stands for; null when none is loaded.</summary>
        public static Type ViewClass(string name)
        {
            lock (classes)
            {
                if (classes.TryGetValue(name, out var known))
                    return known;
            }
            Type found = null;
            foreach (var candidate in CandidateNames(name))
            {
                found = FindType(candidate);
                if (found != null)
                    break;
            }
            if (found != null && !typeof(View).IsAssignableFrom(found))
                found = null;
            lock (classes)
                classes[name] = found;
            return found;
        }

        static IEnumerable<string> CandidateNames(string name)
        {
            if (name.IndexOf('.') < 0)
            {
                yield return "Android.Widget." + name;
                yield return "Android.Views." + name;
                yield return "Android.Webkit." + name;
                yield break;
            }
            string javaName = name.Replace('$', '+');
            yield return javaName;
            // Java packages become PascalCase namespaces (android.support.v7.widget -> Android.Support.V7.Widget).
            var parts = javaName.Split('.');
            for (int i = 0; i < parts.Length; i++)
                if (parts[i].Length > 0)
                    parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
            yield return string.Join(".", parts);
        }

        static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                var type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        #endregion

        #region Layout files and resources

        static readonly Dictionary<string, XDocument> documents = new Dictionary<string, XDocument>();

        /// <summary>The root element of an XML resource of the app of the type (layout, menu), found by its id in the
        /// generated Resource.</summary>
        internal static XElement LoadXml(int resource, string type, out string name)
        {
            var described = Resources.Describe(resource);
            if (described == null || described.Value.type != type)
                throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            name = described.Value.name;
            string path = Path.Combine(Device.AppFolder, "Resources", type, name + ".xml");
            XDocument document;
            lock (documents)
            {
                if (!documents.TryGetValue(path, out document))
                {
                    if (!File.Exists(path))
                        throw new Resources.NotFoundException("File res/" + type + "/" + name + ".xml from xml type " + type + " resource ID #0x" + resource.ToString("x"));
                    document = XDocument.Load(path, LoadOptions.SetLineInfo);
                    documents[path] = document;
                }
            }
            return document.Root;
        }

        /// <summary>Android's own list layouts (android.R.layout.simple_*): a TextView with id android:id/text1.</summary>
        View BuiltInLayout(int resource)
        {
            switch (resource)
            {
                case Android.Resource.Layout.SimpleListItem1:
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleDropDownItem1Line:
                    return new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 };
                default:
                    return null;
            }
        }

        static readonly Dictionary<string, int> madeIds = new Dictionary<string, int>();

        /// <summary>The id an "@+id/X", "@id/X" or "@android:id/X" names (from the generated Resource.Id).</summary>
        public static int ResolveId(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return View.NoId;
            string name = reference;
            string package = null;
            if (name.StartsWith("@+"))
                name = name.Substring(2);
            else if (name.StartsWith("@"))
                name = name.Substring(1);
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                package = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            if (name.StartsWith("id/"))
                name = name.Substring(3);
            int id = Resources.Instance.GetIdentifier(name, "id", package);
            if (id != 0)
                return id;
            int parsed;
            if (int.TryParse(reference, out parsed))
                return parsed;
            // An id the generated class lacks still names one view: give it one of its own.
            lock (madeIds)
            {
                if (!madeIds.TryGetValue(reference, out id))
                {
                    id = 0x7f7f0001 + madeIds.Count;
                    madeIds[reference] = id;
                }
            }
            return id;
        }

        /// <summary>The id of a resource reference ("@drawable/x", "@layout/x", "@android:color/y"); 0 when it names none.</summary>
        public static int ResolveResource(string reference)
        {
            if (string.IsNullOrEmpty(reference) || !reference.StartsWith("@") || reference.IndexOf('/') < 0)
                return 0;
            string name = reference.TrimStart('@', '+');
            return Resources.Instance.GetIdentifier(name, null, null);
        }

        /// <summary>The name of a view id ("btnRegisterNow"), null when it is no id of the app or Android.</summary>
        public static string NameOfId(int id)
        {
            if (id == View.NoId || id == 0)
                return null;
            var described = Resources.Describe(id);
            if (described != null && described.Value.type == "id")
                return described.Value.name;
            foreach (var field in typeof(Android.Resource.Id).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (field.IsLiteral && (int)field.GetRawConstantValue() == id)
                    return "android:" + char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1);
            lock (madeIds)
                foreach (var pair in madeIds)
                    if (pair.Value == id)
                        return pair.Key.Substring(pair.Key.IndexOf('/') + 1);
            return null;
        }

        /// <summary>The id of a view id name ("btnRegisterNow" or "android:content"); 0 when there is none.</summary>
        public static int IdOfName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            if (name.StartsWith("android:"))
                return Resources.Instance.GetIdentifier(name.Substring(8), "id", "android");
            int id = Resources.Instance.GetIdentifier(name, "id", null);
            if (id != 0)
                return id;
            lock (madeIds)
                foreach (var pair in madeIds)
                    if (pair.Key.EndsWith("/" + name))
                        return pair.Value;
            return 0;
        }

        #endregion

        /// <summary>The attributes of a layout element, as a view's constructor reads them.</summary>
        sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XElement element;
            readonly List<XAttribute> attributes;

            public XmlAttributeSet(XElement element, string layoutName)
            {
                this.element = element;
                LayoutName = layoutName;
                attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            }

            public string LayoutName { get; }

            public int LineNumber => ((IXmlLineInfo)element).HasLineInfo() ? ((IXmlLineInfo)element).LineNumber : 0;

            public string ElementName => element.Name.LocalName;

            public int AttributeCount => attributes.Count;

            public string GetAttributeName(int index) => attributes[index].Name.LocalName;

            public string GetAttributeValue(int index) => attributes[index].Value;

            /// <summary>
            /// The attribute's raw text. A null namespace means an attribute with no prefix; the res-auto namespace also
            /// finds attributes of the app's other namespaces (app:, custom:).
            /// </summary>
            public string GetAttributeValue(string namespaceURI, string name)
            {
                foreach (var attribute in attributes)
                {
                    if (attribute.Name.LocalName != name)
                        continue;
                    string ns = attribute.Name.NamespaceName;
                    if (namespaceURI == null ? ns.Length == 0 : ns == namespaceURI || (namespaceURI == AppNamespace && ns.Length > 0 && ns != AndroidNamespace))
                        return attribute.Value;
                }
                return null;
            }

            public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
            {
                string value = GetAttributeValue(namespaceURI, attribute);
                int id = ResolveResource(value);
                return id != 0 ? id : defaultValue;
            }

            public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue)
            {
                string value = Resources.Resolve(GetAttributeValue(namespaceURI, attribute));
                return value == null ? defaultValue : value == "true";
            }

            public int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue)
            {
                string value = Resources.Resolve(GetAttributeValue(namespaceURI, attribute));
                return value != null && int.TryParse(value, out int number) ? number : defaultValue;
            }

            public float GetAttributeFloatValue(string namespaceURI, string attribute, float defaultValue)
            {
                string value = Resources.Resolve(GetAttributeValue(namespaceURI, attribute));
                return value != null && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float number) ? number : defaultValue;
            }

            public string IdAttribute => GetAttributeValue(AndroidNamespace, "id");

            public string ClassAttribute => GetAttributeValue(null, "class");

            public int StyleAttribute => GetAttributeResourceValue(null, "style", 0);
        }
    }

    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException() { }

        public InflateException(string message) : base(message) { }

        public InflateException(string message, Exception cause) : base(message, cause) { }
    }
}
