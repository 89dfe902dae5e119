// Stand-in for Mono.Android's Android.Views.Accessibility.AccessibilityNodeInfo and its Action: one view of another
// app's window as an accessibility service sees it (id, class, text, children) and the actions it can perform on it.
using System;
using System.Collections.Generic;

namespace Android.Views.Accessibility
{
    [Flags]
    public enum Action
    {
        Click = 16,
    }

    public partial class AccessibilityNodeInfo : Java.Lang.Object
    {
        readonly List<AccessibilityNodeInfo> children = new List<AccessibilityNodeInfo>();

        /// <summary>What the other app does when the node is clicked (the device's side).</summary>
        internal System.Action Clicked;

        internal AccessibilityNodeInfo(string packageName, string className, string viewId, string text)
        {
            PackageName = packageName;
            ClassName = className;
            ViewIdResourceName = viewId;
            Text = text;
            Enabled = true;
            VisibleToUser = true;
        }

        internal AccessibilityNodeInfo Add(AccessibilityNodeInfo child)
        {
            children.Add(child);
            return this;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The view's id as "package:id/name".</summary>
        public string ViewIdResourceName { get; }

        public string Text { get; set; }

        public bool Clickable { get; set; }

        public bool Enabled { get; set; }

        public bool VisibleToUser { get; set; }

        IEnumerable<AccessibilityNodeInfo> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in children)
                foreach (var node in child.SelfAndDescendants())
                    yield return node;
        }

        /// <summary>The nodes of this subtree with that full id ("com.whatsapp:id/send").</summary>
        public IList<AccessibilityNodeInfo> FindAccessibilityNodeInfosByViewId(string viewId)
        {
            var found = new List<AccessibilityNodeInfo>();
            foreach (var node in SelfAndDescendants())
                if (node.ViewIdResourceName == viewId)
                    found.Add(node);
            return found;
        }

        /// <summary>Clicks the node (when it is clickable and enabled); true when it took the action.</summary>
        public bool PerformAction(Action action)
        {
            if (action != Action.Click || !Clickable || !Enabled || Clicked == null)
                return false;
            Clicked();
            return true;
        }

        public override string ToString() => "AccessibilityNodeInfo{" + ClassName + " " + ViewIdResourceName + " \"" + Text + "\"}";
    }
}
