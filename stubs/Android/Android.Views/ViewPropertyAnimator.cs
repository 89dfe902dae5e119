// Stand-in for Mono.Android's Android.Views.ViewPropertyAnimator: view.Animate(). Nothing is drawn, so the animation
// runs to its end on the next turn of the main thread: the view takes the values it was told and the listener and end
// action are called.
using System;
using System.Collections.Generic;
using Android.Animation;

namespace Android.Views
{
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> changes = new List<Action>();
        Animator.IAnimatorListener listener;
        Action startAction, endAction;
        bool scheduled;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        public long Duration { get; private set; } = 300;

        public long StartDelay { get; private set; }

        public ITimeInterpolator Interpolator { get; private set; }

        ViewPropertyAnimator Change(Action change)
        {
            changes.Add(change);
            Schedule();
            return this;
        }

        public ViewPropertyAnimator TranslationX(float value) => Change(() => view.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Change(() => view.TranslationY = value);
        public ViewPropertyAnimator TranslationXBy(float value) => Change(() => view.TranslationX += value);
        public ViewPropertyAnimator TranslationYBy(float value) => Change(() => view.TranslationY += value);
        public ViewPropertyAnimator ScaleX(float value) => Change(() => view.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Change(() => view.ScaleY = value);
        public ViewPropertyAnimator Alpha(float value) => Change(() => view.Alpha = value);
        public ViewPropertyAnimator Rotation(float value) => Change(() => view.Rotation = value);

        public ViewPropertyAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public ViewPropertyAnimator SetStartDelay(long delay)
        {
            StartDelay = delay;
            return this;
        }

        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator)
        {
            Interpolator = interpolator;
            return this;
        }

        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener)
        {
            this.listener = listener;
            return this;
        }

        public ViewPropertyAnimator WithStartAction(Action action)
        {
            startAction = action;
            return this;
        }

        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable) => WithStartAction(runnable.Run);

        public ViewPropertyAnimator WithEndAction(Action action)
        {
            endAction = action;
            return this;
        }

        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) => WithEndAction(runnable.Run);

        public ViewPropertyAnimator WithLayer() => this;

        /// <summary>Starts what was set now (it starts by itself on the next turn otherwise).</summary>
        public void Start() => Run();

        public void Cancel()
        {
            changes.Clear();
            startAction = endAction = null;
        }

        void Schedule()
        {
            if (scheduled)
                return;
            scheduled = true;
            Device.Post(Run);
        }

        void Run()
        {
            scheduled = false;
            if (changes.Count == 0)
                return;
            var todo = changes.ToArray();
            changes.Clear();
            var start = startAction;
            var end = endAction;
            var told = listener;
            startAction = endAction = null;
            start?.Invoke();
            told?.OnAnimationStart(null);
            foreach (var change in todo)
                change();
            told?.OnAnimationEnd(null);
            end?.Invoke();
        }
    }
}
