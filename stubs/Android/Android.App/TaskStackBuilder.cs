// Stand-in for Mono.Android's Android.App.TaskStackBuilder: starts activities as a fresh task (the old one cleared).
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public partial class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly List<Intent> intents = new List<Intent>();

        TaskStackBuilder(Context context) { this.context = context; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        /// <summary>Adds the intent (the app's activities declare no parent, so no parents come before it).</summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        /// <summary>Clears the task and starts the intents in order, the last on top.</summary>
        public void StartActivities()
        {
            for (int i = 0; i < intents.Count; i++)
            {
                var intent = new Intent(intents[i]);
                if (i == 0)
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                Device.StartActivity(context, intent, -1);
            }
        }
    }
}
