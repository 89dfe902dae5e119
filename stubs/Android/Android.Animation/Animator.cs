// Stand-in for Mono.Android's Android.Animation: ObjectAnimator, the ValueAnimator it is, and the interpolator type.
// Nothing is drawn, so a started animator ends on the next turn of the main thread, leaving its property at the last value.
using System;
using System.Reflection;

namespace Android.Animation
{
    public partial interface ITimeInterpolator
    {
        float GetInterpolation(float input);
    }

    public abstract partial class Animator : Java.Lang.Object
    {
        public virtual long Duration { get; set; } = 300;

        public virtual bool IsRunning { get; protected set; }

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>Starts now and ends on the next turn of the main thread.</summary>
        public virtual void Start()
        {
            IsRunning = true;
            Device.Post(() =>
            {
                if (IsRunning)
                    End();
            });
        }

        public virtual void End()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            OnEnd();
        }

        public virtual void Cancel() => IsRunning = false;

        /// <summary>What the animator leaves behind when it ends.</summary>
        protected virtual void OnEnd() { }
    }

    public partial class ValueAnimator : Animator
    {
        float[] values = new float[0];

        public void SetFloatValues(params float[] values) => this.values = values ?? new float[0];

        public override ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>The last value, once the animator has ended; the first before.</summary>
        public Java.Lang.Object AnimatedValue => values.Length == 0 ? null : (Java.Lang.Object)(ended ? values[values.Length - 1] : values[0]);

        bool ended;

        public override void Start()
        {
            ended = false;
            base.Start();
        }

        protected override void OnEnd() => ended = true;
    }

    /// <summary>Animates a named property of an object ("translationX" sets TranslationX).</summary>
    public sealed partial class ObjectAnimator : ValueAnimator
    {
        public Java.Lang.Object Target { get; set; }

        public string PropertyName { get; set; }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { Target = target, PropertyName = propertyName };
            animator.SetFloatValues(values);
            return animator;
        }

        public override ObjectAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            object value = Java.Lang.Object.Unwrap(AnimatedValue);
            if (Target == null || string.IsNullOrEmpty(PropertyName) || value == null)
                return;
            string name = char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
            var property = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
                property.SetValue(Target, Convert.ChangeType(value, property.PropertyType));
        }
    }
}
