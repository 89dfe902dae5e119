// Stand-in for the phone's system server: reads the app's manifest and component attributes, runs the app's process
// (Application), its activity stack, services and broadcasts, and records intents meant for other apps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android
{
    public static partial class Device
    {
        #region The app: assembly, folder, manifest

        static Assembly appAssembly;
        static string appFolder;

        /// <summary>The app's assembly (the one holding Smart_SMS.Resource, else SmartSms).</summary>
        public static Assembly AppAssembly
        {
            get
            {
                if (appAssembly == null)
                {
                    var resource = Android.Content.Res.Resources.AppResourceClass;
                    if (resource != null)
                        appAssembly = resource.Assembly;
                    else
                    {
                        try { appAssembly = Assembly.Load("SmartSms"); }
                        catch (Exception) { }
                    }
                }
                return appAssembly;
            }
            set { appAssembly = value; components = null; }
        }

        /// <summary>The app's output folder (holding Resources/, Assets/ and Properties/AndroidManifest.xml).</summary>
        public static string AppFolder
        {
            get
            {
                if (appFolder == null)
                {
                    var location = AppAssembly?.Location;
                    appFolder = string.IsNullOrEmpty(location) ? AppContext.BaseDirectory : Path.GetDirectoryName(location);
                }
                return appFolder;
            }
            set { appFolder = value; components = null; }
        }

        public static string ManifestPath => Path.Combine(AppFolder, "Properties", "AndroidManifest.xml");

        /// <summary>A component of the app: from the manifest or from its attributes, as Xamarin merges them.</summary>
        public partial class Component
        {
            /// <summary>"activity", "service", "receiver", "provider".</summary>
            public string Kind;
            public string Name;
            public Type Type;
            public string Label;
            public bool NoHistory;
            public bool Launcher;
            public readonly List<IntentFilter> Filters = new List<IntentFilter>();
            public override string ToString() => Kind + " " + Name;
        }

        static List<Component> components;
        static string applicationName;
        static string applicationLabel;
        static readonly HashSet<string> ownPermissions = new HashSet<string>();

        public static List<Component> Components
        {
            get
            {
                if (components == null)
                    LoadComponents();
                return components;
            }
        }

        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        static void LoadComponents()
        {
            var list = new List<Component>();
            applicationName = null;
            applicationLabel = null;
            ownPermissions.Clear();
            if (File.Exists(ManifestPath))
            {
                var manifest = XDocument.Load(ManifestPath).Root;
                string package = (string)manifest.Attribute("package");
                if (!string.IsNullOrEmpty(package))
                    PackageName = package;
                // A signature permission the app declares and uses is granted to it at install.
                var used = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(XName.Get("name", AndroidNs))).ToList();
                foreach (var permission in manifest.Elements("permission"))
                    if ((string)permission.Attribute(XName.Get("protectionLevel", AndroidNs)) == "signature" && used.Contains((string)permission.Attribute(XName.Get("name", AndroidNs))))
                        ownPermissions.Add((string)permission.Attribute(XName.Get("name", AndroidNs)));
                var application = manifest.Element("application");
                if (application != null)
                {
                    applicationName = (string)application.Attribute(XName.Get("name", AndroidNs));
                    applicationLabel = (string)application.Attribute(XName.Get("label", AndroidNs));
                    foreach (var element in application.Elements())
                    {
                        string kind = element.Name.LocalName;
                        if (kind != "activity" && kind != "service" && kind != "receiver" && kind != "provider")
                            continue;
                        var component = new Component
                        {
                            Kind = kind,
                            Name = (string)element.Attribute(XName.Get("name", AndroidNs)),
                            Label = (string)element.Attribute(XName.Get("label", AndroidNs)),
                            NoHistory = (string)element.Attribute(XName.Get("noHistory", AndroidNs)) == "true",
                        };
                        component.Type = Java.Lang.Class.FindType(component.Name, PackageName);
                        // Only action and category elements are read here. Android also matches an
                        // intent's data and type against a filter's data elements, and those are
                        // left out.
                        foreach (var filterElement in element.Elements("intent-filter"))
                        {
                            var filter = new IntentFilter();
                            foreach (var action in filterElement.Elements("action"))
                                filter.AddAction((string)action.Attribute(XName.Get("name", AndroidNs)));
                            foreach (var category in filterElement.Elements("category"))
                                filter.AddCategory((string)category.Attribute(XName.Get("name", AndroidNs)));
                            if (filter.HasAction(Intent.ActionMain) && filterElement.Elements("category").Any(c => (string)c.Attribute(XName.Get("name", AndroidNs)) == Intent.CategoryLauncher))
                                component.Launcher = true;
                            component.Filters.Add(filter);
                        }
                        list.Add(component);
                    }
                }
            }
            // Components declared by attributes (Xamarin writes them into the manifest at build).
            var assembly = AppAssembly;
            if (assembly != null)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    string kind = null, label = null;
                    bool launcher = false, noHistory = false;
                    if (type.GetCustomAttribute<ActivityAttribute>(false) is ActivityAttribute activity)
                    {
                        kind = "activity";
                        label = activity.Label;
                        launcher = activity.MainLauncher;
                        noHistory = activity.NoHistory;
                    }
                    else if (type.GetCustomAttribute<ServiceAttribute>(false) is ServiceAttribute service)
                    {
                        kind = "service";
                        label = service.Label;
                    }
                    else if (type.GetCustomAttribute<BroadcastReceiverAttribute>(false) is BroadcastReceiverAttribute receiver)
                    {
                        kind = "receiver";
                        label = receiver.Label;
                    }
                    else if (type.GetCustomAttribute<ApplicationAttribute>(false) != null && applicationName == null)
                        applicationName = Java.Lang.Class.JavaName(type);
                    if (kind == null)
                        continue;
                    var component = list.FirstOrDefault(c => c.Type == type);
                    if (component == null)
                    {
                        component = new Component { Kind = kind, Type = type, Name = Java.Lang.Class.JavaName(type) };
                        list.Add(component);
                    }
                    component.Label = component.Label ?? label;
                    component.NoHistory |= noHistory;
                    if (launcher)
                    {
                        component.Launcher = true;
                        var main = new IntentFilter(Intent.ActionMain);
                        main.AddCategory(Intent.CategoryLauncher);
                        component.Filters.Add(main);
                    }
                    foreach (var attribute in type.GetCustomAttributes<IntentFilterAttribute>(false))
                    {
                        var filter = new IntentFilter();
                        foreach (var action in attribute.Actions ?? new string[0])
                            filter.AddAction(action);
                        foreach (var category in attribute.Categories ?? new string[0])
                            filter.AddCategory(category);
                        component.Filters.Add(filter);
                    }
                }
            }
            components = list;
        }

        static Component ComponentOf(Type type) => Components.FirstOrDefault(c => c.Type == type);

        /// <summary>The launcher activity (MAIN/LAUNCHER), null when the app has none.</summary>
        public static Type LauncherActivity => Components.FirstOrDefault(c => c.Kind == "activity" && c.Launcher && c.Type != null)?.Type;

        /// <summary>The label of an activity (its own, else the app's), resolved through the resources.</summary>
        public static string LabelOf(Type activityType)
        {
            var component = ComponentOf(activityType);
            string label = component?.Label ?? applicationLabel;
            return Android.Content.Res.Resources.Resolve(label);
        }

        /// <summary>The app's declared component of a kind an intent names or matches; null when none (an explicit
        /// intent for an undeclared class is logged, as Android logs it).</summary>
        static Type Resolve(Intent intent, string kind, Type baseType)
        {
            if (intent.Component != null)
            {
                if (intent.Component.PackageName != PackageName)
                    return null;
                var type = intent.Component.ManagedType ?? Java.Lang.Class.FindType(intent.Component.ClassName, PackageName);
                if (type != null && baseType.IsAssignableFrom(type) && Components.Any(c => c.Kind == kind && c.Type == type))
                    return type;
                Logger?.Invoke("W/ActivityManager: Unable to find " + kind + " " + intent.Component.FlattenToShortString() + " (not declared in the manifest)");
                return null;
            }
            if (intent.Package != null && intent.Package != PackageName)
                return null;
            // An implicit intent with no action resolves to nothing here. Android lets such an
            // intent pass the action test of any filter that lists at least one action.
            if (intent.Action == null)
                return null;
            // The first declared match wins. Android asks the user through a chooser when several
            // activities match an implicit intent.
            foreach (var component in Components)
                if (component.Kind == kind && component.Type != null && component.Filters.Any(f => f.Matches(intent)))
                    return component.Type;
            return null;
        }

        #endregion

        #region The app's process

        static Application application;

        /// <summary>Whether the app's process runs (its Application made and OnCreate run).</summary>
        public static bool IsAppRunning => application != null;

        /// <summary>Starts the app's process as Android does before its first component runs: the manifest's application
        /// class is made and its OnCreate runs (on the main thread).</summary>
        public static void StartApp() => Run(EnsureProcess);

        static void EnsureProcess()
        {
            if (application != null)
                return;
            LoadComponents();
            var type = Java.Lang.Class.FindType(applicationName, PackageName) ?? typeof(Application);
            var app = (Application)Activator.CreateInstance(type, true);
            application = app;
            Application.Context = app;
            Logger?.Invoke("process start: " + type.FullName);
            app.OnCreate();
        }

        /// <summary>Starts the app as the launcher does: the launcher activity in a new task, with extras when given
        /// (e.g. what a push message carries).</summary>
        public static void Launch(Bundle extras = null)
        {
            var launcher = LauncherActivity ?? throw new InvalidOperationException("The app has no launcher activity.");
            // Every Launch makes a new launcher activity on top of the stack. When the app's task
            // already runs, Android's launcher brings that task to the front instead.
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.SetComponent(new ComponentName(Application.Context, launcher));
            intent.SetFlags(ActivityFlags.NewTask);
            if (extras != null)
                intent.PutExtras(extras);
            Run(() =>
            {
                EnsureProcess();
                StartActivity(Application.Context, intent, -1);
            });
            WaitIdle();
        }

        /// <summary>Starts one activity of the app directly (in a new task on top of what is open).</summary>
        public static void Open(Type activityType, Intent intent = null)
        {
            Run(() =>
            {
                EnsureProcess();
                var start = intent == null ? new Intent(Application.Context, activityType) : new Intent(intent).SetComponent(new ComponentName(Application.Context, activityType));
                start.AddFlags(ActivityFlags.NewTask);
                StartActivity(Application.Context, start, -1);
            });
            WaitIdle();
        }

        /// <summary>Starts an activity of the app by its class name (short or full).</summary>
        public static void Open(string activityName)
        {
            var component = Components.FirstOrDefault(c => c.Kind == "activity" && c.Type != null &&
                (c.Type.Name == activityName || c.Type.FullName == activityName || c.Name == activityName));
            var type = component?.Type ?? Java.Lang.Class.FindType(activityName, PackageName);
            if (type == null && AppAssembly != null)
                type = AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && t.Name == activityName);
            if (type == null)
                throw new ArgumentException("No activity " + activityName);
            Open(type);
        }

        #endregion

        #region Activities

        /// <summary>
        /// One stack holds every activity and tasks are not kept apart, so NEW_TASK only matters
        /// together with CLEAR_TASK. Android can place an activity of another affinity into a task
        /// of its own.
        /// </summary>
        static readonly List<Activity> stack = new List<Activity>();

        /// <summary>The app's activities, bottom first.</summary>
        public static List<Activity> Activities
        {
            get { lock (stack) return new List<Activity>(stack); }
        }

        /// <summary>The activity on top (the one on screen unless another app covers it).</summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (stack)
                    for (int i = stack.Count - 1; i >= 0; i--)
                        if (!stack[i].IsFinishing)
                            return stack[i];
                return null;
            }
        }

        /// <summary>The other app's screen covering the app (an intent the device recorded and did not answer), else null.</summary>
        public static Intent OutsideApp { get; private set; }
        static Activity outsideCaller;
        static int outsideRequestCode = -1;

        public partial class OutsideAnswer
        {
            public Android.App.Result ResultCode = Android.App.Result.Ok;
            public Intent Data;
        }

        /// <summary>Other apps that answer intents at once (e.g. a picker returning a picture): the first non-null answer
        /// is the result; with none the other app stays on screen until Back.</summary>
        public static readonly List<Func<Intent, OutsideAnswer>> OutsideApps = new List<Func<Intent, OutsideAnswer>>();

        /// <summary>Handlers of Back before the activity (dialogs on screen): true when they took it.</summary>
        public static readonly List<Func<bool>> BackHandlers = new List<Func<bool>>();

        static readonly Dictionary<Activity, bool> noHistory = new Dictionary<Activity, bool>();

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            if (intent == null)
                throw new Java.Lang.NullPointerException("intent");
            var type = Resolve(intent, "activity", typeof(Activity));
            var caller = from as Activity;
            if (type == null && intent.Component != null && intent.Component.PackageName == PackageName)
                throw new ActivityNotFoundException("Unable to find explicit activity class {" + intent.Component.FlattenToShortString() +
                    "}; have you declared this activity in your AndroidManifest.xml?");
            if (type == null)
            {
                StartOutside(caller, intent, requestCode);
                return;
            }
            if (caller == null && (intent.Flags & ActivityFlags.NewTask) == 0 && (SdkLevel < 24 || SdkLevel >= 28))
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity  context requires the FLAG_ACTIVITY_NEW_TASK flag. Is this really what you want?");
            var copy = new Intent(intent);
            Post(() => LaunchActivity(type, copy, caller, requestCode));
        }

        static void LaunchActivity(Type type, Intent intent, Activity resultTo, int requestCode)
        {
            EnsureProcess();
            OutsideApp = null;
            var flags = intent.Flags;
            var cleared = new List<Activity>();
            lock (stack)
            {
                // Launch modes and FLAG_ACTIVITY_SINGLE_TOP are not read, so a new instance is
                // always made. Android hands the intent to an existing singleTop or singleTask
                // instance through onNewIntent instead.
                if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
                    cleared.AddRange(stack.Where(a => !a.IsFinishing));
                else if ((flags & ActivityFlags.ClearTop) != 0)
                {
                    int index = stack.FindLastIndex(a => a.GetType() == type && !a.IsFinishing);
                    if (index >= 0)
                        cleared.AddRange(stack.Skip(index).Where(a => !a.IsFinishing));
                }
            }
            var previous = CurrentActivity;
            if (previous != null && previous.State == ActivityState.Resumed)
                previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            if (requestCode >= 0 && resultTo != null)
            {
                activity.ResultTo = resultTo;
                activity.RequestCode = requestCode;
            }
            lock (stack)
            {
                stack.Add(activity);
                noHistory[activity] = (ComponentOf(type)?.NoHistory ?? false) || (flags & ActivityFlags.NoHistory) != 0;
            }
            Logger?.Invoke("activity start: " + type.FullName);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
                activity.PerformStart();
            if (!activity.IsFinishing)
            {
                activity.PerformResume();
                activity.PerformCreateOptionsMenu();
            }
            if (activity.IsFinishing)
                return;
            foreach (var old in cleared)
            {
                old.IsFinishing = true;
                TearDown(old);
            }
            if (previous != null && !cleared.Contains(previous) && !previous.IsFinishing && previous.State != ActivityState.Destroyed)
            {
                previous.PerformStop();
                bool once;
                lock (stack) noHistory.TryGetValue(previous, out once);
                if (once)
                {
                    previous.IsFinishing = true;
                    TearDown(previous);
                }
            }
        }

        internal static void FinishActivity(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Post(() => CompleteFinish(activity));
        }

        internal static void FinishAffinity(Activity activity)
        {
            List<Activity> below;
            lock (stack)
            {
                int index = stack.IndexOf(activity);
                below = index < 0 ? new List<Activity> { activity } : stack.Take(index + 1).Reverse().ToList();
            }
            // Everything above goes too when this one was on top; else only this one and those below it.
            foreach (var one in below)
                FinishActivity(one);
        }

        static void CompleteFinish(Activity activity)
        {
            bool wasTop;
            lock (stack)
            {
                if (!stack.Contains(activity) || activity.State == ActivityState.Destroyed)
                    return;
                wasTop = stack.LastOrDefault(a => a.State != ActivityState.Destroyed) == activity;
            }
            if (activity.State == ActivityState.Resumed)
                activity.PerformPause();
            lock (stack) stack.Remove(activity);
            DeliverResult(activity);
            if (wasTop && OutsideApp == null)
                ResumeTop();
            TearDown(activity);
        }

        static void DeliverResult(Activity activity)
        {
            var caller = activity.ResultTo;
            if (caller == null || activity.RequestCode < 0 || caller.State == ActivityState.Destroyed)
                return;
            int requestCode = activity.RequestCode;
            var code = activity.ResultCodeToSend;
            var data = activity.ResultDataToSend;
            activity.ResultTo = null;
            if (caller.State == ActivityState.Resumed)
                caller.PerformActivityResult(requestCode, code, data);
            else
                caller.PendingBeforeResume.Add(() => caller.PerformActivityResult(requestCode, code, data));
        }

        static void ResumeTop()
        {
            var next = CurrentActivity;
            if (next == null || next.State == ActivityState.Resumed)
                return;
            if (next.State == ActivityState.Stopped)
            {
                next.PerformRestart();
                next.PerformStart();
            }
            next.PerformResume();
        }

        /// <summary>Stops and destroys an activity off the stack, and drops the receivers it registered.</summary>
        static void TearDown(Activity activity)
        {
            lock (stack)
            {
                stack.Remove(activity);
                noHistory.Remove(activity);
            }
            if (activity.State == ActivityState.Destroyed)
                return;
            if (activity.State == ActivityState.Resumed)
                activity.PerformPause();
            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused)
                activity.PerformStop();
            activity.PerformDestroy();
            // Receivers the activity left registered are dropped silently. Android drops them too,
            // but logs a leaked IntentReceiver error.
            lock (registrations)
                registrations.RemoveAll(r => r.Context == activity);
            Logger?.Invoke("activity destroyed: " + activity.GetType().FullName);
        }

        static void StartOutside(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Action == Intent.ActionCall && !Holds(Android.Manifest.Permission.CallPhone))
                throw new Java.Lang.SecurityException("Permission Denial: starting " + intent.Describe() + " with revoked permission " + Android.Manifest.Permission.CallPhone);
            var target = intent;
            string prefix = "";
            if (intent.Action == Intent.ActionChooser && intent.Extras?.GetValue(Intent.ExtraIntent) is Intent inner)
            {
                target = inner;
                prefix = "chooser \"" + intent.GetStringExtra(Intent.ExtraTitle) + "\": ";
            }
            string package = target.Package ?? target.Component?.PackageName;
            bool installed;
            lock (InstalledPackages) installed = package == null || package == PackageName || InstalledPackages.ContainsKey(package);
            installed &= target.Action != Intent.ActionSend || target.Data == null || target.Type != null;
            if (!installed && target == intent)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            AddRecord("intent", prefix + target.Describe(), target);
            // A chooser whose app is not installed opens with no apps in it.
            if (!installed)
                target = intent;
            OutsideAnswer answer = null;
            foreach (var app in OutsideApps.ToArray())
                if ((answer = app(target)) != null)
                    break;
            Post(() =>
            {
                var top = CurrentActivity;
                if (top != null && top.State == ActivityState.Resumed)
                    top.PerformPause();
                if (answer != null)
                {
                    if (caller != null && requestCode >= 0)
                        caller.PendingBeforeResume.Add(() => caller.PerformActivityResult(requestCode, answer.ResultCode, answer.Data));
                    ResumeTop();
                    return;
                }
                OutsideApp = target;
                outsideCaller = caller;
                outsideRequestCode = requestCode;
                if (top != null && top.State == ActivityState.Paused)
                    top.PerformStop();
            });
        }

        /// <summary>The user presses Back: a dialog takes it first, then another app on screen closes (its caller gets
        /// Canceled), else the activity's OnBackPressed runs.</summary>
        public static void Back()
        {
            Run(() =>
            {
                foreach (var handler in BackHandlers.ToArray())
                    if (handler())
                        return;
                if (OutsideApp != null)
                {
                    OutsideApp = null;
                    var caller = outsideCaller;
                    int requestCode = outsideRequestCode;
                    outsideCaller = null;
                    if (caller != null && requestCode >= 0 && caller.State != ActivityState.Destroyed)
                        caller.PendingBeforeResume.Add(() => caller.PerformActivityResult(requestCode, Android.App.Result.Canceled, null));
                    ResumeTop();
                    return;
                }
                CurrentActivity?.OnBackPressed();
            });
            WaitIdle();
        }

        #endregion

        #region Permissions asked at run time

        static readonly HashSet<string> refused = new HashSet<string>();

        internal static bool WasRefused(string permission)
        {
            lock (Gate) return refused.Contains(permission) && !granted.Contains(permission);
        }

        /// <summary>The permission dialog: the activity pauses, the user answers each permission, then
        /// OnRequestPermissionsResult runs and the activity resumes.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            AddRecord("permission", string.Join(", ", permissions), permissions);
            Post(() =>
            {
                bool paused = activity.State == ActivityState.Resumed;
                if (paused)
                    activity.PerformPause();
                var results = new Android.Content.PM.Permission[permissions.Length];
                for (int i = 0; i < permissions.Length; i++)
                {
                    bool yes = SdkLevel < 23 ? !DeniedPermissions.Contains(permissions[i]) : IsGranted(permissions[i]) || AskPermission(permissions[i]);
                    if (!yes)
                        lock (Gate) refused.Add(permissions[i]);
                    results[i] = yes ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
                if (paused && activity.State == ActivityState.Paused && !activity.IsFinishing)
                    activity.PerformResume();
            });
        }

        #endregion

        #region Services

        static readonly List<Service> services = new List<Service>();

        /// <summary>The app's services that run (started and not stopped).</summary>
        public static List<Service> Services
        {
            get { lock (services) return new List<Service>(services); }
        }

        internal static ComponentName StartService(Context from, Intent intent, bool foreground)
        {
            // Implicit intents are matched against service filters here. On Android 5.0 and later,
            // an app targeting that level gets IllegalArgumentException for an implicit service
            // intent.
            var type = Resolve(intent, "service", typeof(Service));
            if (type == null)
                return null;
            var copy = new Intent(intent);
            Post(() =>
            {
                EnsureProcess();
                Service service;
                lock (services) service = services.FirstOrDefault(s => s.GetType() == type);
                if (service == null)
                {
                    service = (Service)Activator.CreateInstance(type, true);
                    lock (services) services.Add(service);
                    Logger?.Invoke("service create: " + type.FullName);
                    service.OnCreate();
                }
                int startId = ++service.LastStartId;
                service.OnStartCommand(copy, 0, startId);
                if (foreground && SdkLevel >= 26)
                {
                    var started = service;
                    PostDelayed(() =>
                    {
                        bool running;
                        lock (services) running = services.Contains(started);
                        if (running && !started.IsForeground)
                            ReportUncaught(new Android.Util.AndroidRuntimeException("Context.startForegroundService() did not then call Service.startForeground()"));
                    }, TimeSpan.FromSeconds(5));
                }
            });
            return new ComponentName(PackageName, Java.Lang.Class.JavaName(type));
        }

        internal static bool StopService(Intent intent)
        {
            var type = Resolve(intent, "service", typeof(Service));
            Service service;
            lock (services) service = services.FirstOrDefault(s => s.GetType() == type);
            if (service == null)
                return false;
            Post(() => DestroyService(service));
            return true;
        }

        internal static void StopSelf(Service service) => Post(() => DestroyService(service));

        static void DestroyService(Service service)
        {
            lock (services)
                if (!services.Remove(service))
                    return;
            if (service.IsForeground)
                service.StopForeground(true);
            Logger?.Invoke("service destroy: " + service.GetType().FullName);
            service.OnDestroy();
            // A service's leftover receivers also go silently here, where Android logs a leaked
            // IntentReceiver error.
            lock (registrations)
                registrations.RemoveAll(r => r.Context == service);
        }

        #endregion

        #region Broadcasts

        sealed class Registration
        {
            public Context Context;
            public BroadcastReceiver Receiver;
            public IntentFilter Filter;
            public string Permission;
        }

        static readonly List<Registration> registrations = new List<Registration>();

        /// <summary>The receivers the app registered, with the first action each listens for.</summary>
        public static List<(BroadcastReceiver receiver, IntentFilter filter)> RegisteredReceivers
        {
            get { lock (registrations) return registrations.Select(r => (r.Receiver, r.Filter)).ToList(); }
        }

        internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, string permission = null)
        {
            lock (registrations)
                registrations.Add(new Registration { Context = context, Receiver = receiver, Filter = filter, Permission = permission });
        }

        /// <summary>Whether the sender of a broadcast (null: the system) holds the permission a receiver asks of it.</summary>
        static bool SenderHolds(Context from, string permission) =>
            permission == null || from == null || Holds(permission) || ownPermissions.Contains(permission);

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (registrations)
                if (registrations.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        internal static void SendBroadcast(Context from, Intent intent, Android.App.Result code)
        {
            var copy = new Intent(intent);
            Post(() => Deliver(from, copy, code));
        }

        /// <summary>A broadcast from the system (phone state, boot, ...): delivered on the main thread; waits until idle.</summary>
        public static void Broadcast(Intent intent)
        {
            SendBroadcast(null, intent, Android.App.Result.Ok);
            WaitIdle();
        }

        static void Deliver(Context from, Intent intent, Android.App.Result code)
        {
            var targets = new List<(BroadcastReceiver receiver, Context context)>();
            var declared = new List<Type>();
            if (intent.Component != null)
                declared.Add(Resolve(intent, "receiver", typeof(BroadcastReceiver)));
            else if (intent.Package == null || intent.Package == PackageName)
            {
                lock (registrations)
                    foreach (var registration in registrations)
                        if (registration.Filter.Matches(intent) && SenderHolds(from, registration.Permission))
                            targets.Add((registration.Receiver, registration.Context));
                // Manifest receivers get implicit broadcasts here too. On Android 8.0 and later,
                // an app targeting that level gets most implicit broadcasts only through receivers
                // registered at run time, with BOOT_COMPLETED among the exempt ones.
                declared.AddRange(Components.Where(c => c.Kind == "receiver" && c.Type != null && c.Filters.Any(f => f.Matches(intent))).Select(c => c.Type));
            }
            // The manifest's receivers are made anew for each broadcast, in the app's process.
            foreach (var type in declared.Where(t => t != null))
            {
                EnsureProcess();
                targets.Add(((BroadcastReceiver)Activator.CreateInstance(type, true), Application.Context));
            }
            Logger?.Invoke("broadcast " + intent + " -> " + targets.Count + " receiver(s)");
            foreach (var target in targets)
            {
                target.receiver.ResultCode = code;
                try
                {
                    target.receiver.OnReceive(target.context, intent);
                }
                catch (Exception e)
                {
                    ReportUncaught(e);
                }
            }
        }

        #endregion

        /// <summary>The phone restarts: the app's process ends, alarms and notifications are gone, then BOOT_COMPLETED is
        /// broadcast.</summary>
        public static void Boot()
        {
            StopApp();
            lock (alarms) alarms.Clear();
            lock (shade) shade.Clear();
            BootTime = DateTime.UtcNow + ClockOffset;
            // Receivers get BOOT_COMPLETED whether or not the manifest uses
            // RECEIVE_BOOT_COMPLETED, which Android requires for it.
            Broadcast(new Intent(Intent.ActionBootCompleted));
        }

        /// <summary>Ends the app's process: activities destroyed, services and receivers gone (the app's static fields
        /// stay, as this is one .NET process).</summary>
        public static void StopApp()
        {
            Run(() =>
            {
                // Activities and services here go through their pause, stop and destroy callbacks.
                // A process that Android kills ends with none of those callbacks run.
                foreach (var activity in Activities.AsEnumerable().Reverse())
                {
                    activity.IsFinishing = true;
                    TearDown(activity);
                }
                foreach (var service in Services)
                    DestroyService(service);
                lock (registrations) registrations.Clear();
                OutsideApp = null;
                application = null;
                Application.Context = null;
                Java.Lang.Thread.ResetDefaultUncaughtExceptionHandler();
            });
        }
    }
}
