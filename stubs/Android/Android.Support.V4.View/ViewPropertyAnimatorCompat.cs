// Stand-in for the support library's Android.Support.V4.View.ViewPropertyAnimatorCompat: animates a view's scale and
// alpha to target values. Start tells the listener at once, sets the values when the duration is over (a timer on the
// main thread) and tells it the end; a newer animation of the same view cancels the running one first.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Views.Animations;

namespace Android.Support.V4.View
{
    public sealed partial class ViewPropertyAnimatorCompat : Java.Lang.Object
    {
        static readonly ConditionalWeakTable<Android.Views.View, ViewPropertyAnimatorCompat> running = new ConditionalWeakTable<Android.Views.View, ViewPropertyAnimatorCompat>();

        readonly Android.Views.View view;
        readonly List<Action> changes = new List<Action>();
        IViewPropertyAnimatorListener listener;
        bool started, ended;

        /// <summary>Android's default animation length, in milliseconds.</summary>
        const int DefaultDuration = 300;

        internal ViewPropertyAnimatorCompat(Android.Views.View view) { this.view = view; }

        ViewPropertyAnimatorCompat Change(Action change) { changes.Add(change); return this; }

        public ViewPropertyAnimatorCompat ScaleX(float value) => Change(() => view.ScaleX = value);

        public ViewPropertyAnimatorCompat ScaleY(float value) => Change(() => view.ScaleY = value);

        public ViewPropertyAnimatorCompat Alpha(float value) => Change(() => view.Alpha = value);

        /// <summary>The easing of the values over time; only the end values are set on the stand-in.</summary>
        public ViewPropertyAnimatorCompat SetInterpolator(IInterpolator value) => this;

        /// <summary>Draws through a hardware layer while running: nothing to do without rendering.</summary>
        public ViewPropertyAnimatorCompat WithLayer() => this;

        public ViewPropertyAnimatorCompat SetListener(IViewPropertyAnimatorListener value) { listener = value; return this; }

        public void Start()
        {
            if (started)
                return;
            started = true;
            Device.Post(() =>
            {
                if (running.TryGetValue(view, out var previous) && previous != this)
                    previous.Cancel();
                running.AddOrUpdate(view, this);
                listener?.OnAnimationStart(view);
                Device.PostDelayed(End, TimeSpan.FromMilliseconds(DefaultDuration));
            });
        }

        void End()
        {
            if (ended)
                return;
            ended = true;
            foreach (var change in changes)
                change();
            if (running.TryGetValue(view, out var current) && current == this)
                running.Remove(view);
            listener?.OnAnimationEnd(view);
        }

        void Cancel()
        {
            if (ended)
                return;
            ended = true;
            listener?.OnAnimationCancel(view);
            listener?.OnAnimationEnd(view);
        }
    }

    public partial interface IViewPropertyAnimatorListener
    {
        void OnAnimationCancel(Android.Views.View view);

        void OnAnimationEnd(Android.Views.View view);

        void OnAnimationStart(Android.Views.View view);
    }
}
