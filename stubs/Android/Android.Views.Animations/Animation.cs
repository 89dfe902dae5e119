// Stand-in for Mono.Android's Android.Views.Animations: view animations (translate, scale, alpha, rotate, sets) made in
// code or loaded from the app's Resources/anim XML. Nothing is drawn, so a started animation runs to its end on the next
// turn of the main thread, telling its listener; the view's properties stay as they are, as on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views.Animations
{
    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2,
    }

    public partial interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    public partial class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public LinearInterpolator() { }
        public LinearInterpolator(Context context, Android.Util.IAttributeSet attrs) { }
        public float GetInterpolation(float input) => input;
    }

    public partial class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float factor;
        public AccelerateInterpolator() : this(1f) { }
        public AccelerateInterpolator(float factor) { this.factor = factor; }
        public float GetInterpolation(float input) => factor == 1f ? input * input : (float)Math.Pow(input, 2 * factor);
    }

    public partial class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float factor;
        public DecelerateInterpolator() : this(1f) { }
        public DecelerateInterpolator(float factor) { this.factor = factor; }
        public float GetInterpolation(float input) => factor == 1f ? 1f - (1f - input) * (1f - input) : (float)(1.0 - Math.Pow(1.0 - input, 2 * factor));
    }

    public partial class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    public partial class OvershootInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float tension;
        public OvershootInterpolator() : this(2f) { }
        public OvershootInterpolator(float tension) { this.tension = tension; }
        public float GetInterpolation(float t)
        {
            t -= 1f;
            return t * t * ((tension + 1) * t + tension) + 1f;
        }
    }

    public partial class Animation : Java.Lang.Object
    {
        public Animation() { }

        public long Duration { get; set; }

        public long StartOffset { get; set; }

        public bool FillAfter { get; set; }

        public bool FillBefore { get; set; } = true;

        public int RepeatCount { get; set; }

        public IInterpolator Interpolator { get; set; }

        public void SetInterpolator(Context context, int resID) => Interpolator = new LinearInterpolator();

        public bool HasStarted { get; private set; }

        public bool HasEnded { get; private set; }

        /// <summary>The view the animation was last started on.</summary>
        public View Target { get; private set; }

        IAnimationListener listener;

        public void SetAnimationListener(IAnimationListener listener) => this.listener = listener;

        public event EventHandler<AnimationStartEventArgs> AnimationStart;

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        public void Start() => HasStarted = false;

        public void Cancel()
        {
            if (HasStarted && !HasEnded)
                End();
        }

        internal void StartOn(View view)
        {
            Target = view;
            HasStarted = true;
            HasEnded = false;
            listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            Device.Post(() =>
            {
                if (!HasEnded)
                    End();
            });
        }

        void End()
        {
            HasEnded = true;
            if (Target != null && Target.Animation == this)
                Target.SetAnimation(null);
            listener?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }

        public partial interface IAnimationListener
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }

        public partial class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public partial class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public partial class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    public partial class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
            FromXDelta = fromXDelta; ToXDelta = toXDelta; FromYDelta = fromYDelta; ToYDelta = toYDelta;
        }

        public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue)
            : this(fromXValue, toXValue, fromYValue, toYValue) { }

        public float FromXDelta { get; }
        public float ToXDelta { get; }
        public float FromYDelta { get; }
        public float ToYDelta { get; }
    }

    public partial class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY)
        {
            FromX = fromX; ToX = toX; FromY = fromY; ToY = toY;
        }

        public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY) : this(fromX, toX, fromY, toY) { }

        public ScaleAnimation(float fromX, float toX, float fromY, float toY, [Android.Runtime.GeneratedEnum] Dimension pivotXType, float pivotXValue, [Android.Runtime.GeneratedEnum] Dimension pivotYType, float pivotYValue)
            : this(fromX, toX, fromY, toY) { }

        public float FromX { get; }
        public float ToX { get; }
        public float FromY { get; }
        public float ToY { get; }
    }

    public partial class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        public float FromAlpha { get; }
        public float ToAlpha { get; }
    }

    public partial class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { FromDegrees = fromDegrees; ToDegrees = toDegrees; }
        public float FromDegrees { get; }
        public float ToDegrees { get; }
    }

    public partial class AnimationSet : Animation
    {
        readonly List<Animation> animations = new List<Animation>();

        public AnimationSet(bool shareInterpolator) { }

        public IList<Animation> Animations => animations;

        public void AddAnimation(Animation a)
        {
            animations.Add(a);
            if (a.Duration + a.StartOffset > Duration)
                Duration = a.Duration + a.StartOffset;
        }
    }

    /// <summary>Loads the app's animations from Resources/anim/&lt;name&gt;.xml.</summary>
    public partial class AnimationUtils : Java.Lang.Object
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var described = Android.Content.Res.Resources.Describe(id);
            if (described == null || (described.Value.type != "anim" && described.Value.type != "animation"))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            string path = Path.Combine(Device.AppFolder, "Resources", "anim", described.Value.name + ".xml");
            if (!File.Exists(path))
                throw new Android.Content.Res.Resources.NotFoundException("File res/anim/" + described.Value.name + ".xml from xml type anim resource ID #0x" + id.ToString("x"));
            return FromElement(XDocument.Load(path).Root);
        }

        static Animation FromElement(XElement element)
        {
            Animation animation;
            switch (element.Name.LocalName)
            {
                case "set":
                    var set = new AnimationSet(Attr(element, "shareInterpolator") != "false");
                    foreach (var child in element.Elements())
                        set.AddAnimation(FromElement(child));
                    animation = set;
                    break;
                case "translate":
                    animation = new TranslateAnimation(Number(element, "fromXDelta"), Number(element, "toXDelta"), Number(element, "fromYDelta"), Number(element, "toYDelta"));
                    break;
                case "scale":
                    animation = new ScaleAnimation(Number(element, "fromXScale", 1), Number(element, "toXScale", 1), Number(element, "fromYScale", 1), Number(element, "toYScale", 1));
                    break;
                case "alpha":
                    animation = new AlphaAnimation(Number(element, "fromAlpha", 1), Number(element, "toAlpha", 1));
                    break;
                case "rotate":
                    animation = new RotateAnimation(Number(element, "fromDegrees"), Number(element, "toDegrees"));
                    break;
                default:
                    throw new Java.Lang.RuntimeException("Unknown animation name: " + element.Name.LocalName);
            }
            if (Attr(element, "duration") != null)
                animation.Duration = (long)Number(element, "duration");
            animation.StartOffset = (long)Number(element, "startOffset");
            animation.FillAfter = Attr(element, "fillAfter") == "true";
            return animation;
        }

        static string Attr(XElement element, string name) => (string)element.Attribute(XName.Get(name, LayoutInflater.AndroidNamespace));

        /// <summary>A number attribute; "100%" and "100%p" give 100.</summary>
        static float Number(XElement element, string name, float fallback = 0)
        {
            string value = Android.Content.Res.Resources.Resolve(Attr(element, name));
            if (value == null)
                return fallback;
            value = value.TrimEnd('p', '%');
            return float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float number) ? number : fallback;
        }
    }
}
