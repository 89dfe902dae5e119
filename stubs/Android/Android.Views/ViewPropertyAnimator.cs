// Stand-in for Mono.Android's Android.Views.ViewPropertyAnimator (view.Animate()): nothing is drawn, so on the next
// turn of the main thread the view takes the values it was told.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> changes = new List<Action>();
        bool scheduled;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        public long Duration { get; private set; } = 300;

        ViewPropertyAnimator Change(Action change)
        {
            changes.Add(change);
            if (!scheduled)
            {
                scheduled = true;
                Device.Post(Run);
            }
            return this;
        }

        public ViewPropertyAnimator TranslationX(float value) => Change(() => view.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Change(() => view.TranslationY = value);
        public ViewPropertyAnimator ScaleX(float value) => Change(() => view.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Change(() => view.ScaleY = value);
        public ViewPropertyAnimator Alpha(float value) => Change(() => view.Alpha = value);

        public ViewPropertyAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        /// <summary>Starts what was set now (it starts by itself on the next turn otherwise).</summary>
        public void Start() => Run();

        void Run()
        {
            scheduled = false;
            var todo = changes.ToArray();
            changes.Clear();
            foreach (var change in todo)
                change();
        }
    }
}
