// Stand-in for the support library's Android.Support.V7.App.AppCompatActivity: a FragmentActivity with a support action
// bar, from the window's theme (unless it says windowActionBar false / NoActionBar) or from a Toolbar the app sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Support.V4.App;

namespace Android.Support.V7.App
{
    public partial class AppCompatActivity : FragmentActivity
    {
        ActionBar supportActionBar;
        bool actionBarMade;

        public AppCompatActivity() { }

        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The action bar: the toolbar's when one was set, else the window's when the theme has one, else null.</summary>
        public ActionBar SupportActionBar
        {
            get
            {
                if (!actionBarMade)
                {
                    actionBarMade = true;
                    if (ThemeHasActionBar(GetType()))
                        supportActionBar = new ActionBar(this, null);
                }
                return supportActionBar;
            }
        }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            if (toolbar != null && ThemeHasActionBar(GetType()))
                throw new Java.Lang.IllegalStateException("This Activity already has an action bar supplied by the window decor. Do not request Window.FEATURE_SUPPORT_ACTION_BAR and set windowActionBar to false in your theme to use a Toolbar instead.");
            actionBarMade = true;
            supportActionBar = toolbar == null ? null : new ActionBar(this, toolbar);
        }

        #region The theme

        const string AndroidNs = Android.Views.LayoutInflater.AndroidNamespace;
        static readonly Dictionary<Type, bool> hasActionBar = new Dictionary<Type, bool>();

        /// <summary>Whether the activity's theme (its attribute, else the manifest's activity or application theme) gives the window an action bar.</summary>
        static bool ThemeHasActionBar(Type type)
        {
            lock (hasActionBar)
            {
                if (!hasActionBar.TryGetValue(type, out bool result))
                    hasActionBar[type] = result = StyleHasActionBar(ThemeOf(type), 0);
                return result;
            }
        }

        static string ThemeOf(Type type)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>(false);
            if (!string.IsNullOrEmpty(attribute?.Theme))
                return attribute.Theme;
            if (!File.Exists(Device.ManifestPath))
                return null;
            var application = XDocument.Load(Device.ManifestPath).Root.Element("application");
            string name = attribute?.Name ?? type.FullName;
            var activity = application?.Elements("activity").FirstOrDefault(a =>
            {
                string n = (string)a.Attribute(XName.Get("name", AndroidNs));
                return n == name || n == type.FullName || n == "." + type.Name;
            });
            return (string)activity?.Attribute(XName.Get("theme", AndroidNs)) ?? (string)application?.Attribute(XName.Get("theme", AndroidNs));
        }

        /// <summary>Follows the style's items and parents (explicit, or the dotted prefix) for windowActionBar / windowNoTitle.</summary>
        static bool StyleHasActionBar(string style, int depth)
        {
            // No theme, a chain deeper than 20, or an android: theme without NoActionBar or
            // NoTitleBar counts as having an action bar; AppCompat instead throws
            // IllegalStateException for a theme that does not define its windowActionBar
            // attribute.
            if (string.IsNullOrEmpty(style) || depth > 20)
                return true;
            string name = style.StartsWith("@style/") ? style.Substring("@style/".Length) : style;
            if (name.StartsWith("@android:style/") || name.StartsWith("android:"))
                return !name.Contains("NoActionBar") && !name.Contains("NoTitleBar");
            var element = Styles().FirstOrDefault(s => (string)s.Attribute("name") == name);
            if (element == null)
            {
                // A library theme (Theme.AppCompat.Light.NoActionBar), or one the app does not define: its name tells.
                if (name.Contains("NoActionBar") || name.Contains("NoTitleBar"))
                    return false;
                return !name.Contains('.') || StyleHasActionBar(name.Substring(0, name.LastIndexOf('.')), depth + 1);
            }
            // Items are read in file order, so windowActionBar true listed before windowNoTitle
            // true keeps the bar, unlike AppCompat, where windowNoTitle true removes it whatever
            // the order.
            foreach (var item in element.Elements("item"))
            {
                string key = (string)item.Attribute("name");
                string value = item.Value.Trim();
                if ((key == "android:windowActionBar" || key == "windowActionBar") && value == "false")
                    return false;
                if ((key == "android:windowNoTitle" || key == "windowNoTitle") && value == "true")
                    return false;
                if ((key == "android:windowActionBar" || key == "windowActionBar") && value == "true")
                    return true;
            }
            string parent = (string)element.Attribute("parent");
            if (parent == null && name.Contains('.'))
                parent = name.Substring(0, name.LastIndexOf('.'));
            return parent == null || StyleHasActionBar(parent, depth + 1);
        }

        static List<XElement> styles;

        static List<XElement> Styles()
        {
            if (styles == null)
            {
                var list = new List<XElement>();
                string folder = Path.Combine(Device.AppFolder, "Resources", "values");
                if (Directory.Exists(folder))
                    foreach (var file in Directory.GetFiles(folder, "*.xml"))
                        list.AddRange(XDocument.Load(file).Root.Elements("style"));
                styles = list;
            }
            return styles;
        }

        #endregion
    }
}
