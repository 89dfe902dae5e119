// Stand-in for Mono.Android's Android.Views.Animations: view animations from code or Resources/anim XML. Nothing is
// drawn, so a started one ends on the next turn of the main thread, telling its listener; the view stays as it was.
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

    public partial class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public bool HasEnded { get; private set; }

        /// <summary>The view the animation was last started on.</summary>
        public View Target { get; private set; }

        IAnimationListener listener;

        public void SetAnimationListener(IAnimationListener listener) => this.listener = listener;

        public void Cancel()
        {
            if (Target != null && !HasEnded)
                End();
        }

        internal void StartOn(View view)
        {
            Target = view;
            HasEnded = false;
            listener?.OnAnimationStart(this);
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
        }

        public partial interface IAnimationListener
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }
    }

    public partial class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
            FromXDelta = fromXDelta; ToXDelta = toXDelta; FromYDelta = fromYDelta; ToYDelta = toYDelta;
        }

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

        /// <summary>
        /// The pivot arguments are dropped here; Android scales about the given pivot point.
        /// </summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, [Android.Runtime.GeneratedEnum] Dimension pivotXType, float pivotXValue, [Android.Runtime.GeneratedEnum] Dimension pivotYType, float pivotYValue)
            : this(fromX, toX, fromY, toY) { }

        public float FromX { get; }
        public float ToX { get; }
        public float FromY { get; }
        public float ToY { get; }
    }

    /// <summary>Loads the app's animations from Resources/anim/&lt;name&gt;.xml (translate and scale).</summary>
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
            var element = XDocument.Load(path).Root;
            Animation animation;
            switch (element.Name.LocalName)
            {
                case "translate":
                    animation = new TranslateAnimation(Number(element, "fromXDelta"), Number(element, "toXDelta"), Number(element, "fromYDelta"), Number(element, "toYDelta"));
                    break;
                case "scale":
                    animation = new ScaleAnimation(Number(element, "fromXScale", 1), Number(element, "toXScale", 1), Number(element, "fromYScale", 1), Number(element, "toYScale", 1));
                    break;
                // Alpha, rotate and set roots fall here and throw, though Android loads them.
                default:
                    throw new Java.Lang.RuntimeException("Unknown animation name: " + element.Name.LocalName);
            }
            animation.Duration = (long)Number(element, "duration");
            return animation;
        }

        /// <summary>A number attribute; "100%" and "100%p" give 100.</summary>
        static float Number(XElement element, string name, float fallback = 0)
        {
            string value = Android.Content.Res.Resources.Resolve((string)element.Attribute(XName.Get(name, LayoutInflater.AndroidNamespace)));
            if (value == null)
                return fallback;
            // Percent marks are just stripped, so "50%" and "50%p" both give a plain 50; Android
            // reads them as fractions of the view's or the parent's size.
            value = value.TrimEnd('p', '%');
            return float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float number) ? number : fallback;
        }
    }
}
