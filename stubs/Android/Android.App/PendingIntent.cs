// Stand-in for Mono.Android's Android.App.PendingIntent: an intent the app hands to the device to send later (from a
// notification, an alarm, the SMS service). Equal requests (kind, request code, Intent.FilterEquals) give the same one.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
    }

    public sealed partial class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Broadcast }

        static readonly List<PendingIntent> active = new List<PendingIntent>();

        static PendingIntent()
        {
            Device.Reset += () => { lock (active) active.Clear(); };
        }

        readonly Kind kind;

        PendingIntent(Kind kind, int requestCode, Intent intent, bool oneShot)
        {
            this.kind = kind;
            RequestCode = requestCode;
            Intent = intent;
            OneShot = oneShot;
        }

        public int RequestCode { get; }

        /// <summary>The intent it sends (a copy of what the app gave).</summary>
        public Intent Intent { get; private set; }

        public bool OneShot { get; }

        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Android 12 and later throw when an app targeting them passes neither Immutable nor
        /// Mutable. This stub takes any flags, and Immutable changes nothing.
        /// </summary>
        static PendingIntent Get(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (active)
            {
                var existing = active.Find(p => p.kind == kind && p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                    return existing;
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.CancelCurrent) != 0)
                        existing.Cancel();
                    else
                    {
                        if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                            existing.Intent = new Intent(intent);
                        return existing;
                    }
                }
                var made = new PendingIntent(kind, requestCode, new Intent(intent), (flags & PendingIntentFlags.OneShot) != 0);
                active.Add(made);
                return made;
            }
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Activity, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Broadcast, requestCode, intent, flags);

        public void Cancel()
        {
            IsCanceled = true;
            lock (active) active.Remove(this);
        }

        public void Send() => Send(null, Result.Ok, null);

        /// <summary>Sends the intent (extras of fillInIntent added): starts the activity, or broadcasts with the result
        /// code.</summary>
        public void Send(Context context, Result code, Intent fillInIntent)
        {
            if (IsCanceled)
                throw new CanceledException();
            // Only the fill-in intent's extras are taken, and they are taken even when Immutable
            // was given. Android ignores the fill-in intent of an immutable one, and its
            // Intent.FillIn also copies fields such as the action and data that the stored intent
            // leaves empty.
            var intent = new Intent(Intent);
            if (fillInIntent?.Extras != null)
                intent.PutExtras(fillInIntent.Extras);
            if (OneShot)
                Cancel();
            var from = Application.Context;
            switch (kind)
            {
                case Kind.Activity:
                    intent.AddFlags(ActivityFlags.NewTask);
                    Device.StartActivity(from, intent, -1);
                    break;
                case Kind.Broadcast:
                    Device.SendBroadcast(from, intent, code);
                    break;
            }
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => "PendingIntent{" + kind + " " + RequestCode + " " + Intent + "}";

        public partial class CanceledException : Android.Util.AndroidException
        {
            public CanceledException() { }
        }
    }
}
