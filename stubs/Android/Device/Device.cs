// Stand-in for the phone itself: the state an Android device keeps (data folder, SDK level, permissions, packages,
// SIMs, clipboard, clock, what was shown or sent outside) and its one main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android
{
    public static partial class Device
    {
        static readonly object Gate = new object();
        static string dataFolder;

        /// <summary>The phone's storage: internal files, preferences and external storage live under it.</summary>
        public static string DataFolder
        {
            get
            {
                lock (Gate)
                {
                    if (dataFolder == null)
                    {
                        dataFolder = Path.Combine(Path.GetTempPath(), "smartsms-device-" + Guid.NewGuid().ToString("N").Substring(0, 12));
                        Directory.CreateDirectory(dataFolder);
                    }
                    return dataFolder;
                }
            }
            set
            {
                lock (Gate)
                {
                    dataFolder = value;
                    if (value != null)
                        Directory.CreateDirectory(value);
                }
            }
        }

        /// <summary>The package name of the app under run (the manifest's package).</summary>
        public static string PackageName = "evroren.smartsms";

        public static int SdkLevel = 28;

        /// <summary>Whether the phone has a network connection.</summary>
        public static bool Online = true;

        public static string Manufacturer = "Generic";
        public static string Model = "Stand-in Phone";
        public static string AndroidId = "5f2d8e1c9a7b3d40";

        /// <summary>Locale of the phone: en-GB (day-first dates, 24-hour clock). Setting it makes it the culture of
        /// the main thread and of threads that set none.</summary>
        public static System.Globalization.CultureInfo Locale
        {
            get => locale;
            set
            {
                locale = value;
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = value;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = value;
                if (mainLoop != null)
                    Post(() => System.Globalization.CultureInfo.CurrentCulture = value);
            }
        }
        static System.Globalization.CultureInfo locale;

        static Device()
        {
            Locale = new System.Globalization.CultureInfo("en-GB");
        }

        #region Permissions

        /// <summary>Permissions the user refuses when asked (a setting); everything else asked for is granted.</summary>
        public static readonly HashSet<string> DeniedPermissions = new HashSet<string>();
        static readonly HashSet<string> granted = new HashSet<string>();

        public static bool IsGranted(string permission)
        {
            lock (Gate) return granted.Contains(permission);
        }

        /// <summary>The user answers a permission request: grants it unless a setting denies it. Returns the answer.</summary>
        public static bool AskPermission(string permission)
        {
            lock (Gate)
            {
                if (DeniedPermissions.Contains(permission))
                    return false;
                granted.Add(permission);
                return true;
            }
        }

        #endregion

        #region Installed packages, SIMs, clipboard, settings

        public partial class PackageEntry
        {
            public string PackageName;
            public string VersionName = "1.0";
            public int VersionCode = 1;
            public string SourceDir;
        }

        /// <summary>Packages installed on the phone besides the app (a setting), by package name.</summary>
        public static readonly Dictionary<string, PackageEntry> InstalledPackages = new Dictionary<string, PackageEntry>();

        public static void Install(string packageName, string versionName = "1.0", int versionCode = 1)
        {
            lock (InstalledPackages) InstalledPackages[packageName] = new PackageEntry { PackageName = packageName, VersionName = versionName, VersionCode = versionCode };
        }

        public partial class Sim
        {
            public int SlotIndex;
            public int SubscriptionId;
            public string CarrierName;
            public string DisplayName;
            public string Number;
        }

        /// <summary>The SIMs in the phone, slot 0 first.</summary>
        public static readonly List<Sim> Sims = new List<Sim>
        {
            new Sim { SlotIndex = 0, SubscriptionId = 1, CarrierName = "AIRTEL", DisplayName = "Airtel", Number = "+919800000001" },
            new Sim { SlotIndex = 1, SubscriptionId = 2, CarrierName = "JIO 4G", DisplayName = "Jio", Number = "+919800000002" },
        };

        /// <summary>Text on the clipboard (null when empty). Setting it tells the clipboard listeners.</summary>
        public static string ClipboardText
        {
            get { lock (Gate) return clipboardText; }
            set
            {
                lock (Gate) clipboardText = value;
                ClipboardChanged?.Invoke();
            }
        }
        static string clipboardText;

        public static event Action ClipboardChanged;

        /// <summary>The system settings tables (Settings.Secure, Settings.System, Settings.Global), by name.</summary>
        public static readonly Dictionary<string, string> SecureSettings = new Dictionary<string, string>();
        public static readonly Dictionary<string, string> SystemSettings = new Dictionary<string, string>();

        #endregion

        #region What the phone shows or sends outside

        public partial class Record
        {
            /// <summary>"toast", "notification", "intent", ...</summary>
            public string Kind;
            public string Text;
            public DateTime Time;
            public object Item;
            public override string ToString() => Kind + ": " + Text;
        }

        static readonly List<Record> records = new List<Record>();

        /// <summary>Everything recorded so far: toasts, notifications, intents for other apps.</summary>
        public static List<Record> Records
        {
            get { lock (Gate) return new List<Record>(records); }
        }

        public static Record AddRecord(string kind, string text, object item = null)
        {
            var record = new Record { Kind = kind, Text = text, Item = item, Time = Now };
            lock (Gate) records.Add(record);
            Logger?.Invoke(record.ToString());
            return record;
        }

        public static List<Record> RecordsOf(string kind)
        {
            lock (Gate) return records.FindAll(r => r.Kind == kind);
        }

        /// <summary>Tells the watcher (the Device program, a test) what happens on the phone.</summary>
        public static Action<string> Logger;

        #endregion

        #region Clock

        /// <summary>How far the phone's clock is ahead of the machine's.</summary>
        public static TimeSpan ClockOffset
        {
            get { lock (Gate) return clockOffset; }
            set { lock (Gate) clockOffset = value; }
        }
        static TimeSpan clockOffset = TimeSpan.Zero;

        public static DateTime Now => DateTime.Now + ClockOffset;

        public static DateTime UtcNow => DateTime.UtcNow + ClockOffset;

        /// <summary>Milliseconds since the epoch by the phone's clock (System.currentTimeMillis).</summary>
        public static long CurrentTimeMillis => (long)(UtcNow - DateTime.UnixEpoch).TotalMilliseconds;

        /// <summary>Milliseconds since boot by the phone's clock (SystemClock.elapsedRealtime).</summary>
        public static long ElapsedRealtime => (long)(UtcNow - BootTime).TotalMilliseconds;
        public static DateTime BootTime = DateTime.UtcNow;

        /// <summary>Hooks run after the clock moves (alarms fire from here).</summary>
        public static event Action ClockMoved;

        public static void AdvanceClock(TimeSpan by)
        {
            ClockOffset = ClockOffset + by;
            ClockMoved?.Invoke();
            WaitIdle();
        }

        #endregion

        #region Main thread

        static MainLoop mainLoop;

        static MainLoop Loop
        {
            get
            {
                lock (Gate)
                {
                    if (mainLoop == null)
                        mainLoop = new MainLoop();
                    return mainLoop;
                }
            }
        }

        public static bool IsMainThread => Thread.CurrentThread == Loop.Thread;

        /// <summary>Exceptions thrown by work posted to the main thread and not caught by the app.</summary>
        public static readonly List<Exception> UncaughtExceptions = new List<Exception>();

        /// <summary>Queues work on the main thread.</summary>
        public static void Post(Action action) => Loop.Post(action, TimeSpan.Zero);

        /// <summary>Queues work on the main thread after a delay of the real clock.</summary>
        public static void PostDelayed(Action action, TimeSpan delay) => Loop.Post(action, delay);

        /// <summary>Runs work on the main thread and waits for it; its exception is thrown here.</summary>
        public static void Run(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Loop.Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, TimeSpan.Zero, rethrow: false);
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Waits until the main thread has nothing due and the app's background work has settled: no queued item, no
        /// running item, no AsyncTask and no async void method of the app still running (up to the timeout).
        /// </summary>
        public static bool WaitIdle(TimeSpan? timeout = null)
        {
            if (IsMainThread)
                return false;
            var limit = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            int quiet = 0;
            while (DateTime.UtcNow < limit)
            {
                // A task queued to the thread pool and not started yet (e.g. one whose continuation comes back to the
                // main thread) counts as work too.
                if (Loop.IsIdle && Interlocked.CompareExchange(ref busyWork, 0, 0) == 0 && ThreadPool.PendingWorkItemCount == 0)
                {
                    // Idle twice in a row with a pause between, so continuations that hop threads are seen.
                    if (++quiet >= 3)
                        return true;
                }
                else
                    quiet = 0;
                Thread.Sleep(20);
            }
            return false;
        }

        static int busyWork;

        /// <summary>Marks background work (e.g. an AsyncTask's DoInBackground) so WaitIdle waits for it.</summary>
        public static void BeginWork() => Interlocked.Increment(ref busyWork);

        public static void EndWork() => Interlocked.Decrement(ref busyWork);

        sealed class MainLoop
        {
            public readonly Thread Thread;
            public readonly LoopContext Context;
            readonly object gate = new object();
            readonly List<(DateTime due, long seq, Action action, bool rethrow)> queue = new List<(DateTime, long, Action, bool)>();
            long seq;
            bool running;

            public MainLoop()
            {
                Context = new LoopContext(this);
                Thread = new Thread(Work) { IsBackground = true, Name = "main" };
                Thread.Start();
            }

            public bool IsIdle
            {
                get
                {
                    lock (gate)
                    {
                        if (running)
                            return false;
                        var now = DateTime.UtcNow;
                        foreach (var item in queue)
                            if (item.due <= now)
                                return false;
                        return true;
                    }
                }
            }

            public void Post(Action action, TimeSpan delay, bool rethrow = true)
            {
                lock (gate)
                {
                    queue.Add((DateTime.UtcNow + delay, seq++, action, rethrow));
                    Monitor.PulseAll(gate);
                }
            }

            void Work()
            {
                SynchronizationContext.SetSynchronizationContext(Context);
                System.Globalization.CultureInfo.CurrentCulture = Locale;
                System.Globalization.CultureInfo.CurrentUICulture = Locale;
                while (true)
                {
                    Action action;
                    lock (gate)
                    {
                        while (true)
                        {
                            var now = DateTime.UtcNow;
                            int best = -1;
                            for (int i = 0; i < queue.Count; i++)
                                if (best < 0 || queue[i].due < queue[best].due || (queue[i].due == queue[best].due && queue[i].seq < queue[best].seq))
                                    best = i;
                            if (best >= 0 && queue[best].due <= now)
                            {
                                action = queue[best].action;
                                queue.RemoveAt(best);
                                running = true;
                                break;
                            }
                            if (best >= 0)
                                Monitor.Wait(gate, queue[best].due - now);
                            else
                                Monitor.Wait(gate);
                        }
                    }
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        ReportUncaught(e);
                    }
                    finally
                    {
                        lock (gate) running = false;
                    }
                }
            }
        }

        /// <summary>An exception escaped the app's code on the main thread (or in a posted callback).</summary>
        public static void ReportUncaught(Exception e)
        {
            lock (Gate) UncaughtExceptions.Add(e);
            Logger?.Invoke("uncaught: " + e);
            try { Java.Lang.Thread.DispatchUncaught(e); }
            catch (Exception again) { Logger?.Invoke("uncaught in handler: " + again); }
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly MainLoop loop;

            public LoopContext(MainLoop loop) { this.loop = loop; }

            public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state), TimeSpan.Zero);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == loop.Thread)
                    d(state);
                else
                    Device.Run(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;

            // An async void method of the app counts as work in progress until it ends (WaitIdle waits for it).
            public override void OperationStarted() => Interlocked.Increment(ref busyWork);

            public override void OperationCompleted() => Interlocked.Decrement(ref busyWork);
        }

        #endregion

        /// <summary>Puts the phone back as new: the app's process stopped, every state forgotten (the data folder is kept
        /// unless given anew; the app's own static fields stay).</summary>
        public static void ResetState()
        {
            StopApp();
            lock (alarms) alarms.Clear();
            lock (shade) shade.Clear();
            lock (channels) channels.Clear();
            lock (Gate)
            {
                granted.Clear();
                DeniedPermissions.Clear();
                records.Clear();
                clipboardText = null;
                clockOffset = TimeSpan.Zero;
                UncaughtExceptions.Clear();
                SecureSettings.Clear();
                SystemSettings.Clear();
                refused.Clear();
            }
            lock (InstalledPackages) InstalledPackages.Clear();
            Locale = new System.Globalization.CultureInfo("en-GB");
            Reset?.Invoke();
        }

        /// <summary>Hooks other parts of the stand-in use to forget their state on ResetState.</summary>
        public static event Action Reset;
    }
}
