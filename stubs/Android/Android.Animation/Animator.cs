// Stand-in for Mono.Android's Android.Animation: property animators (ObjectAnimator, ValueAnimator) and their listeners.
// Nothing is drawn, so a started animator runs to its end on the next turn of the main thread: the animated property
// takes its last value and the listeners hear the start and the end.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Animation
{
    public partial interface ITimeInterpolator
    {
        float GetInterpolation(float input);
    }

    public abstract partial class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> listeners = new List<IAnimatorListener>();

        public virtual long Duration { get; set; } = 300;

        public virtual long StartDelay { get; set; }

        public virtual bool IsRunning { get; protected set; }

        public virtual bool IsStarted { get; protected set; }

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;

        public ITimeInterpolator Interpolator { get; set; }

        public void AddListener(IAnimatorListener listener) => listeners.Add(listener);

        public void RemoveListener(IAnimatorListener listener) => listeners.Remove(listener);

        public void RemoveAllListeners() => listeners.Clear();

        public event EventHandler AnimationStart;

        public event EventHandler AnimationEnd;

        public event EventHandler AnimationCancel;

        public event EventHandler AnimationRepeat;

        /// <summary>Starts now and ends on the next turn of the main thread.</summary>
        public virtual void Start()
        {
            IsStarted = IsRunning = true;
            foreach (var listener in listeners.ToArray())
                listener.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Device.Post(() =>
            {
                if (IsRunning)
                    End();
            });
        }

        public virtual void End()
        {
            if (!IsStarted)
                return;
            OnEnd();
            IsStarted = IsRunning = false;
            foreach (var listener in listeners.ToArray())
                listener.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsStarted)
                return;
            foreach (var listener in listeners.ToArray())
                listener.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            End();
        }

        /// <summary>What the animator leaves behind when it ends (the animated value at its end).</summary>
        protected virtual void OnEnd() { }

        public partial interface IAnimatorListener
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    public abstract partial class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationStart(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
        public virtual void OnAnimationCancel(Animator animation) { }
        public virtual void OnAnimationRepeat(Animator animation) { }
    }

    public partial class ValueAnimator : Animator
    {
        float[] floatValues = new float[0];
        int[] intValues;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { floatValues = values };

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { intValues = values };

        public void SetFloatValues(params float[] values) { floatValues = values; intValues = null; }

        public void SetIntValues(params int[] values) { intValues = values; floatValues = null; }

        public override ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>The value now: the last value once ended, the first before.</summary>
        public Java.Lang.Object AnimatedValue
        {
            get
            {
                bool ended = animatedFraction >= 1f;
                if (intValues != null && intValues.Length > 0)
                    return ended ? intValues[intValues.Length - 1] : intValues[0];
                if (floatValues != null && floatValues.Length > 0)
                    return ended ? floatValues[floatValues.Length - 1] : floatValues[0];
                return null;
            }
        }

        float animatedFraction;

        public float AnimatedFraction => animatedFraction;

        public int RepeatCount { get; set; }

        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        readonly List<IAnimatorUpdateListener> updateListeners = new List<IAnimatorUpdateListener>();

        public void AddUpdateListener(IAnimatorUpdateListener listener) => updateListeners.Add(listener);

        public override void Start()
        {
            animatedFraction = 0f;
            base.Start();
        }

        protected override void OnEnd()
        {
            animatedFraction = 1f;
            foreach (var listener in updateListeners.ToArray())
                listener.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public partial interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public partial class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2,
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

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { Target = target, PropertyName = propertyName };
            animator.SetIntValues(values);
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
            if (Target == null || string.IsNullOrEmpty(PropertyName))
                return;
            string name = char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
            var property = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            object value = Java.Lang.Object.Unwrap(AnimatedValue);
            if (property != null && property.CanWrite)
                property.SetValue(Target, Convert.ChangeType(value, property.PropertyType));
            else
            {
                var setter = Target.GetType().GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Instance);
                var parameters = setter?.GetParameters();
                if (parameters != null && parameters.Length == 1)
                    setter.Invoke(Target, new[] { Convert.ChangeType(value, parameters[0].ParameterType) });
            }
        }
    }
}
