// Stand-in for Mono.Android's Android.Widget buttons: Button, CompoundButton (CheckBox, RadioButton, Switch) and
// RadioGroup. Checking tells the app's listeners as Android does; a tap on a compound button toggles it, then clicks.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { MakeButton(); }

        public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            MakeButton(attrs);
        }

        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract partial class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }

        public CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
                isChecked = attrs.GetAttributeBooleanValue(LayoutInflater.AndroidNamespace, "checked", false);
        }

        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        bool isChecked, broadcasting;
        IOnCheckedChangeListener onCheckedChangeListener;

        /// <summary>The listener a RadioGroup keeps on its buttons.</summary>
        internal IOnCheckedChangeListener WidgetListener;

        /// <summary>Setting a new state tells the app's listener (and the group), as Android does.</summary>
        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (broadcasting)
                    return;
                broadcasting = true;
                try
                {
                    onCheckedChangeListener?.OnCheckedChanged(this, isChecked);
                    WidgetListener?.OnCheckedChanged(this, isChecked);
                }
                finally
                {
                    broadcasting = false;
                }
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then calls its click listener.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public virtual void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => onCheckedChangeListener = listener;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange
        {
            add => Implementor<CheckedChangeImplementor>(onCheckedChangeListener, SetOnCheckedChangeListener).Handlers += value;
            remove => (onCheckedChangeListener as CheckedChangeImplementor)?.Handlers -= value;
        }

        sealed class CheckedChangeImplementor : Java.Lang.Object, IOnCheckedChangeListener
        {
            public EventHandler<CheckedChangeEventArgs> Handlers;
            public void OnCheckedChanged(CompoundButton buttonView, bool isChecked) => Handlers?.Invoke(buttonView, new CheckedChangeEventArgs(isChecked));
        }

        public partial interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        public override string ToString() => base.ToString() + (Checked ? " [x]" : " [ ]");
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected CheckBox(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected RadioButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A tap checks a radio button; it does not uncheck it.</summary>
        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected Switch(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A group of radio buttons (its direct children): one checked at a time.</summary>
    public partial class RadioGroup : LinearLayout
    {
        int checkedId = View.NoId;
        bool protectFromCheckedChange;
        IOnCheckedChangeListener onCheckedChangeListener;
        readonly ChildTracker tracker;

        public RadioGroup(Context context) : base(context)
        {
            tracker = new ChildTracker(this);
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            tracker = new ChildTracker(this);
            if (attrs == null)
                return;
            if (attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "orientation") == null)
                Orientation = Orientation.Vertical;
            string initial = attrs.GetAttributeValue(LayoutInflater.AndroidNamespace, "checkedButton");
            if (initial != null)
                checkedId = LayoutInflater.ResolveId(initial);
        }

        protected RadioGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int CheckedRadioButtonId => checkedId;

        /// <summary>Checks the button with the id (NoId clears), unchecking the one checked before; the listener hears it.</summary>
        public void Check(int id)
        {
            // Here the listener hears each check once, because SetCheckedStateForView keeps the
            // buttons' own changes from reaching the group; Android's check does not guard them,
            // so its listener can be called more than once for one check.
            if (id != View.NoId && id == checkedId)
                return;
            SetCheckedStateForView(checkedId, false);
            SetCheckedStateForView(id, true);
            SetCheckedId(id);
        }

        void SetCheckedId(int id)
        {
            checkedId = id;
            onCheckedChangeListener?.OnCheckedChanged(this, checkedId);
        }

        /// <summary>Checks or unchecks a button of the group (none for NoId) without the group hearing it.</summary>
        void SetCheckedStateForView(int viewId, bool isChecked)
        {
            if (viewId != View.NoId && FindViewById(viewId) is RadioButton button)
            {
                protectFromCheckedChange = true;
                button.Checked = isChecked;
                protectFromCheckedChange = false;
            }
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            // Android gives a radio button added without an id a generated one; here it keeps
            // NoId, so tapping it leaves the group's checked id at NoId.
            if (child is RadioButton button)
            {
                if (button.Checked)
                {
                    SetCheckedStateForView(checkedId, false);
                    // The listener is not told of this new checked id, whereas Android's addView
                    // reports it through setCheckedId.
                    checkedId = button.Id;
                }
                button.WidgetListener = tracker;
            }
        }

        public override void OnViewRemoved(View child)
        {
            if (child is RadioButton button && button.WidgetListener == tracker)
                button.WidgetListener = null;
            base.OnViewRemoved(child);
        }

        /// <summary>
        /// Android also passes the initial id to setCheckedId here, so its listener hears it; this
        /// stub only checks the button.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            // A checkedButton attribute checks its button once the buttons are in.
            SetCheckedStateForView(checkedId, true);
        }

        sealed class ChildTracker : Java.Lang.Object, CompoundButton.IOnCheckedChangeListener
        {
            readonly RadioGroup group;

            public ChildTracker(RadioGroup group) { this.group = group; }

            public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
            {
                if (group.protectFromCheckedChange)
                    return;
                group.SetCheckedStateForView(group.checkedId, false);
                group.SetCheckedId(buttonView.Id);
            }
        }

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => onCheckedChangeListener = listener;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange
        {
            add => Implementor<CheckedChangeImplementor>(onCheckedChangeListener, SetOnCheckedChangeListener).Handlers += value;
            remove => (onCheckedChangeListener as CheckedChangeImplementor)?.Handlers -= value;
        }

        sealed class CheckedChangeImplementor : Java.Lang.Object, IOnCheckedChangeListener
        {
            public EventHandler<CheckedChangeEventArgs> Handlers;
            public void OnCheckedChanged(RadioGroup group, int checkedId) => Handlers?.Invoke(group, new CheckedChangeEventArgs(checkedId));
        }

        public partial interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }
}
