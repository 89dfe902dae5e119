// Stand-in for Mono.Android's Android.App.Activity: a screen of the app, made by the device from an Intent and driven
// through its lifecycle on the main thread (see Device.Activities).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public partial class Activity : ContextThemeWrapper
    {
        public Activity() { }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The intent that started the activity.</summary>
        public virtual Intent Intent { get; set; }

        public Application Application => Application.Context as Application;

        /// <summary>Where the activity is in its lifecycle.</summary>
        public ActivityState State { get; internal set; } = ActivityState.Initialized;

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        /// <summary>The activity that asked for a result, and its request code (-1 when none was asked).</summary>
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCodeToSend = Result.Canceled;
        internal Intent ResultDataToSend;
        internal readonly List<Action> PendingBeforeResume = new List<Action>();

        /// <summary>The options menu made after the first OnResume (when OnCreateOptionsMenu returned true).</summary>
        public IMenu OptionsMenu { get; internal set; }

        string title;

        /// <summary>The title: what the app set, else the activity's label.</summary>
        public string Title
        {
            get => title ?? Device.LabelOf(GetType());
            set => title = value;
        }

        #region Lifecycle the app overrides

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnRestart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        #endregion

        #region What the device calls

        internal void PerformCreate(Bundle state) { State = ActivityState.Created; OnCreate(state); }

        internal void PerformStart() { State = ActivityState.Started; OnStart(); }

        internal void PerformRestart() { OnRestart(); }

        internal void PerformResume()
        {
            var pending = new List<Action>(PendingBeforeResume);
            PendingBeforeResume.Clear();
            foreach (var action in pending)
                action();
            State = ActivityState.Resumed;
            OnResume();
        }

        internal void PerformPause() { State = ActivityState.Paused; OnPause(); }

        internal void PerformStop() { State = ActivityState.Stopped; OnStop(); }

        internal void PerformDestroy() { State = ActivityState.Destroyed; OnDestroy(); }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void PerformCreateOptionsMenu()
        {
            var menu = new Menu(this);
            OptionsMenu = OnCreateOptionsMenu(menu) ? menu : null;
        }

        #endregion

        #region Starting and finishing

        public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCodeToSend = resultCode;
            ResultDataToSend = data;
        }

        /// <summary>Closes the activity: OnPause, OnStop, OnDestroy follow, the one below resumes and gets the result.</summary>
        public virtual void Finish() => Device.FinishActivity(this);

        /// <summary>Closes this activity and every one below it.</summary>
        public void FinishAffinity()
        {
            if (RequestCode >= 0)
                throw new Java.Lang.IllegalStateException("Can not be called to deliver a result");
            Device.FinishAffinity(this);
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        #endregion

        public void RunOnUiThread(Action action)
        {
            if (Device.IsMainThread)
                action();
            else
                Device.Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        #region Permissions

        /// <summary>Shows the device's permission request: the user answers, then OnRequestPermissionsResult runs.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(this, permissions, requestCode);

        /// <summary>True when the permission was asked for and refused before.</summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => Device.WasRefused(permission);

        #endregion
    }
}
