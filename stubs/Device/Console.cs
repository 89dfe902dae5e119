// The start's command interpreter: one typed command drives the phone (Android.Device) on its main thread, waits until
// the app is idle, and answers with what the phone shows. The Device program and the tests both use it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;

namespace Phone
{
    public static partial class Console
    {
        /// <summary>
        /// Execute splits off the first word, sends it through Dispatch to its handler, waits for
        /// the device to go idle, then appends Happenings, which reports only the records, uncaught
        /// exceptions and front screen that are new since the previous call. The counters and
        /// last-seen activity behind that are static, so Forget must be called when a new phone
        /// replaces the old one. CommandException and any other exception a handler throws are
        /// caught and come back as a line starting with "!" with ok false. Setup.Apply copies the
        /// options onto Device before the app runs.
        /// </summary>
        public const string Help =
@"commands:
  start                         launch the app as the launcher does
  open <Activity>               start one activity directly
  screen                        what the screen shows: activity, title, views, rows, dialogs, snackbar, new toasts
  type <id> <text>              type into a text field (replaces its text), or a menu item's search box
  click <id>                    tap a view
  check <id>                    tap a check box, switch or radio button
  item <listId> <row> [<childId>]  tap a row of a list (or a view in it), or a tab
  swipe <listId> <row> left|right  swipe a row of a list
  pull <id>                     pull a list down to refresh it
  scroll <listId> <rows>|end    scroll a list down (or up with -rows)
  link <webViewId> <text>       tap the link of a web page whose address holds the text
  menu <itemId>                 pick an item of the options menu (or of a drawer or bottom bar)
  dialog <button text>          press a button of the dialog on screen (or the snackbar's action)
  date <dd/MM/yyyy>, time <HH:mm>  pick in the date or time picker on screen and press OK
  back                          press Back
  wait <seconds>                let time pass
  call in|missed|out <number>   a call answered, missed, or dialled
  boot                          restart the phone
  clock +<minutes>              move the phone's clock on (due alarms fire)
  notifications                 the notification shade
  tap <notification> [action]   tap a notification (by id or title) or one of its actions
  dismiss <notification>        swipe a notification away (by id or title)
  outbox                        the SMS sent
  contact <name> <number>       add a contact
  clip <text>                   copy text to the clipboard (\n starts a line)
  accessibility on|off          turn the app's accessibility service on or off in the settings
  picture <file>                add a picture to the gallery
  push <key=value>...           a Firebase data message
  sms <from> <text>             an SMS reaches the phone (the app's SMS Retriever reads it while it waits)
  sql <statement>               run SQL on the app's database (rows for a query)";

        #region Setup

        /// <summary>How the phone is set up before the app runs (the Device program's options).</summary>
        public static class Setup
        {
            public static string DataFolder;
            public static int? SdkLevel;
            public static readonly List<string> Denied = new List<string>();
            public static readonly List<string> Installed = new List<string>();
            public static bool Log;
            /// <summary>Where the phone's log lines go when Log is on.</summary>
            public static Action<string> Logger;

            public static void Apply()
            {
                if (DataFolder != null)
                    Device.DataFolder = Path.GetFullPath(DataFolder);
                if (SdkLevel != null)
                    Device.SdkLevel = SdkLevel.Value;
                foreach (var permission in Denied)
                    Device.DeniedPermissions.Add(permission.Contains('.') ? permission : "android.permission." + permission.ToUpperInvariant());
                foreach (var package in Installed)
                    Device.Install(package);
                Device.Logger = line =>
                {
                    if (Log)
                        Logger?.Invoke(line);
                };
            }
        }

        /// <summary>One line about the phone: data folder, SDK level, SIMs, denied permissions, installed packages.</summary>
        public static string Describe()
        {
            var text = new StringBuilder();
            text.Append("data ").Append(Device.DataFolder).Append(", SDK ").Append(Device.SdkLevel);
            text.Append(", SIMs ").Append(string.Join(" / ", Device.Sims.Select(s => s.CarrierName + " " + s.Number)));
            if (Device.DeniedPermissions.Count > 0)
                text.Append(", denies ").Append(string.Join(" ", Device.DeniedPermissions.Select(p => p.Replace("android.permission.", ""))));
            List<string> packages;
            lock (Device.InstalledPackages) packages = Device.InstalledPackages.Keys.ToList();
            if (packages.Count > 0)
                text.Append(", installed ").Append(string.Join(" ", packages));
            return text.ToString();
        }

        #endregion

        #region Running a command

        static int recordsSeen;
        static int uncaughtSeen;
        static Activity lastActivity;
        static Intent lastOutside;

        /// <summary>Runs one command and answers with what the phone shows.</summary>
        public static string Execute(string line) => Execute(line, out _);

        /// <summary>Runs one command; ok is false when the command could not be done (its answer says why).</summary>
        public static string Execute(string line, out bool ok)
        {
            var output = new StringBuilder();
            ok = true;
            line = (line ?? "").Trim();
            if (line.Length == 0)
                return "";
            string verb = FirstWord(line, out string rest);
            try
            {
                string answer = Dispatch(verb.ToLowerInvariant(), rest);
                Device.WaitIdle();
                if (!string.IsNullOrEmpty(answer))
                    output.Append(answer.TrimEnd('\n')).Append('\n');
            }
            catch (CommandException e)
            {
                ok = false;
                output.Append("! ").Append(e.Message).Append('\n');
            }
            catch (Exception e)
            {
                ok = false;
                var inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                output.Append("! ").Append(inner.GetType().Name).Append(": ").Append(inner.Message).Append('\n');
                output.Append(AppFrames(inner));
                Device.WaitIdle();
            }
            output.Append(Happenings());
            return output.ToString();
        }

        /// <summary>What happened on the phone since the last command: toasts, notifications, intents, SMS, errors, and
        /// the screen in front when it changed.</summary>
        static string Happenings()
        {
            var text = new StringBuilder();
            var records = Device.Records;
            if (records.Count < recordsSeen)
                recordsSeen = 0;
            foreach (var record in records.Skip(recordsSeen))
                text.Append("  ").Append(record.Kind).Append(": ").Append(OneLine(record.Text)).Append('\n');
            recordsSeen = records.Count;
            List<Exception> uncaught;
            lock (Device.UncaughtExceptions) uncaught = Device.UncaughtExceptions.ToList();
            if (uncaught.Count < uncaughtSeen)
                uncaughtSeen = 0;
            foreach (var e in uncaught.Skip(uncaughtSeen))
                text.Append("  uncaught ").Append(e.GetType().Name).Append(": ").Append(OneLine(e.Message)).Append('\n').Append(AppFrames(e));
            uncaughtSeen = uncaught.Count;
            var current = Device.CurrentActivity;
            var outside = Device.OutsideApp;
            if (outside != null && outside != lastOutside)
                text.Append("  in front: another app (").Append(OneLine(outside.ToString())).Append(")\n");
            else if (current != lastActivity || (outside == null && lastOutside != null))
                text.Append("  in front: ").Append(current == null ? "(home screen)" : current.GetType().Name).Append('\n');
            lastActivity = current;
            lastOutside = outside;
            return text.ToString();
        }

        /// <summary>Forgets what was already reported (a new phone).</summary>
        public static void Forget()
        {
            recordsSeen = 0;
            uncaughtSeen = 0;
            toastsSeen = 0;
            lastActivity = null;
            lastOutside = null;
        }

        static string AppFrames(Exception e)
        {
            var frames = (e.StackTrace ?? "").Split('\n').Select(f => f.Trim())
                .Where(f => f.Contains(" Smart_SMS.") || f.Contains(" evroren.")).Take(3).ToList();
            return string.Concat(frames.Select(f => "    " + f + "\n"));
        }

        internal static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace("\n", " | ");

        static string Dispatch(string verb, string rest)
        {
            switch (verb)
            {
                case "help": return Help;
                case "start":
                    Device.Launch();
                    return "";
                case "open":
                    Device.Open(Need(rest, "open <Activity>"));
                    return "";
                case "screen": return Screen();
                case "type": return Type(rest);
                case "click": return Click(rest);
                case "check": return Check(rest);
                case "item": return Item(rest);
                case "swipe": return Swipe(rest);
                case "pull": return Pull(rest);
                case "link": return Link(rest);
                case "scroll": return Scroll(rest);
                case "menu": return Menu(rest);
                case "dialog": return DialogButton(rest);
                case "date":
                    Device.PickDate(DateTime.ParseExact(Need(rest, "date <dd/MM/yyyy>"), "dd/MM/yyyy", CultureInfo.InvariantCulture));
                    return "";
                case "time":
                    var hm = TimeSpan.ParseExact(Need(rest, "time <HH:mm>"), @"hh\:mm", CultureInfo.InvariantCulture);
                    Device.PickTime(hm.Hours, hm.Minutes);
                    return "";
                case "back":
                    Device.Back();
                    return "";
                case "wait": return Wait(rest);
                case "call": return Call(rest);
                case "boot":
                    Device.Boot();
                    return "";
                case "clock": return Clock(rest);
                case "notifications": return Notifications();
                case "tap": return Tap(rest);
                case "dismiss": return Dismiss(rest);
                case "outbox": return Outbox();
                case "contact": return Contact(rest);
                case "clip":
                    Device.ClipboardText = Need(rest, "clip <text>").Replace("\\n", "\n");
                    return "";
                case "accessibility": return Accessibility(rest);
                case "picture":
                    return "  gallery: " + Device.AddGalleryPicture(Path.GetFullPath(Need(rest, "picture <file>")));
                case "push": return Push(rest);
                case "sms":
                    string sender = FirstWord(Need(rest, "sms <from> <text>"), out string body);
                    Device.ReceiveSms(sender, body);
                    return "";
                case "sql": return Sql(Need(rest, "sql <statement>"));
                default:
                    throw new CommandException("unknown command \"" + verb + "\" (help lists them)");
            }
        }

        #endregion

        #region Commands that need no view

        static string Wait(string rest)
        {
            if (!double.TryParse(Need(rest, "wait <seconds>"), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                throw new CommandException("wait <seconds>");
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Device.WaitIdle();
            return "";
        }

        static string Call(string rest)
        {
            string kind = FirstWord(Need(rest, "call in|missed|out <number>"), out string number);
            if (kind != "in" && kind != "missed" && kind != "out" && kind != "rejected" || number.Length == 0)
                throw new CommandException("call in|missed|out <number>");
            Device.Call(kind, number.Replace(" ", ""));
            return "";
        }

        static string Clock(string rest)
        {
            string amount = Need(rest, "clock +<minutes>").TrimStart('+');
            double factor = 1;
            if (amount.EndsWith("h")) { factor = 60; amount = amount.TrimEnd('h'); }
            else if (amount.EndsWith("d")) { factor = 24 * 60; amount = amount.TrimEnd('d'); }
            else if (amount.EndsWith("m")) amount = amount.TrimEnd('m');
            if (!double.TryParse(amount, NumberStyles.Float, CultureInfo.InvariantCulture, out double minutes) || minutes < 0)
                throw new CommandException("clock +<minutes>");
            Device.AdvanceClock(TimeSpan.FromMinutes(minutes * factor));
            return "  clock: " + Device.Now.ToString("dd/MM/yyyy HH:mm", Device.Locale);
        }

        static string Notifications()
        {
            var list = Device.Notifications;
            if (list.Count == 0)
                return "  (no notifications)";
            var text = new StringBuilder();
            foreach (var posted in list)
            {
                var n = posted.Notification;
                text.Append("  #").Append(posted.Id).Append(' ').Append(OneLine(n.ContentTitle)).Append(": ").Append(OneLine(n.BigText ?? n.ContentText));
                if (n.Actions.Count > 0)
                    text.Append(" [").Append(string.Join("] [", n.Actions.Select(a => a.Title))).Append(']');
                if (n.Ongoing)
                    text.Append(" (ongoing)");
                text.Append('\n');
            }
            return text.ToString();
        }

        static string Tap(string rest)
        {
            string which = FirstWord(Need(rest, "tap <notification> [action]"), out string action);
            var list = Device.Notifications;
            Device.PostedNotification posted = int.TryParse(which.TrimStart('#'), out int id) ? list.LastOrDefault(n => n.Id == id) : null;
            if (posted == null)
            {
                // By title (or text), the whole rest of the line when no action follows a title of several words.
                string wanted = rest.Trim();
                posted = list.LastOrDefault(n => Same(n.Notification.ContentTitle, wanted) || Same(n.Notification.ContentText, wanted));
                action = "";
                if (posted == null)
                    foreach (var n in list.AsEnumerable().Reverse())
                        foreach (var a in n.Notification.Actions)
                            if (wanted.EndsWith(" " + a.Title, StringComparison.OrdinalIgnoreCase))
                            {
                                string title = wanted.Substring(0, wanted.Length - a.Title.Length - 1).Trim();
                                if (Same(n.Notification.ContentTitle, title) || Same(n.Notification.ContentText, title))
                                {
                                    posted = n;
                                    action = a.Title;
                                }
                            }
            }
            if (posted == null)
                throw new CommandException("no notification " + which);
            Device.TapNotification(posted.Id, action.Length == 0 ? null : action);
            return "";
        }

        static string Dismiss(string rest)
        {
            string wanted = Need(rest, "dismiss <notification>");
            var list = Device.Notifications;
            var posted = int.TryParse(wanted.TrimStart('#'), out int id) ? list.LastOrDefault(n => n.Id == id)
                : list.LastOrDefault(n => Same(n.Notification.ContentTitle, wanted) || Same(n.Notification.ContentText, wanted));
            if (posted == null)
                throw new CommandException("no notification " + wanted);
            Device.DismissNotification(posted.Id);
            return "";
        }

        static string Accessibility(string rest)
        {
            string state = Need(rest, "accessibility on|off");
            if (state != "on" && state != "off")
                throw new CommandException("accessibility on|off");
            var services = Device.Components.Where(c => c.Kind == "service" && c.Type != null
                && typeof(Android.AccessibilityServices.AccessibilityService).IsAssignableFrom(c.Type)).ToList();
            if (services.Count == 0)
                throw new CommandException("the app has no accessibility service");
            foreach (var service in services)
                if (state == "on")
                    Device.EnableAccessibilityService(service.Type);
                else
                    Device.DisableAccessibilityService(service.Type);
            return "";
        }

        static string Outbox()
        {
            var list = Device.Outbox;
            return list.Count == 0 ? "  (no SMS sent)" : string.Concat(list.Select(m => "  " + OneLine(m.ToString()) + "\n"));
        }

        static string Contact(string rest)
        {
            string text = Need(rest, "contact <name> <number>");
            int space = text.LastIndexOf(' ');
            if (space <= 0)
                throw new CommandException("contact <name> <number>");
            string name = text.Substring(0, space).Trim().Trim('"');
            string number = text.Substring(space + 1).Trim();
            long id = Device.AddContact(name, number);
            return "  contact " + id + ": " + name + " " + number;
        }

        static string Push(string rest)
        {
            var data = new Dictionary<string, string>();
            foreach (var word in Words(Need(rest, "push <key=value>...")))
            {
                int equals = word.IndexOf('=');
                if (equals <= 0)
                    throw new CommandException("push <key=value>...: " + word);
                data[word.Substring(0, equals)] = word.Substring(equals + 1);
            }
            if (!Device.DeliverPush(data))
                throw new CommandException("the app has no MESSAGING_EVENT service");
            return "";
        }

        /// <summary>Runs SQL on the app's database as a developer's shell would: rows for a query, else the rows changed.
        /// Before the app has opened its database, it is opened as the app's receivers open it.</summary>
        static string Sql(string statement)
        {
            return Device.Run(() =>
            {
                if (!Device.IsAppRunning)
                    Device.StartApp();
                if (Smart_SMS.App.SmartDatabse == null)
                    Smart_SMS.App.SmartDatabse = new Smart_SMS.Database.SmartDatabase(Application.Context);
                var db = Smart_SMS.App.SmartDatabse.Sqldb;
                string first = FirstWord(statement, out _).ToUpperInvariant();
                if (first == "SELECT" || first == "PRAGMA" || first == "WITH" || first == "EXPLAIN" || first == "VALUES")
                {
                    ICursor cursor = db.RawQuery(statement, null);
                    try
                    {
                        var text = new StringBuilder();
                        var names = cursor.GetColumnNames();
                        text.Append("  ").Append(string.Join(" | ", names)).Append('\n');
                        int count = 0;
                        for (bool more = cursor.MoveToFirst(); more; more = cursor.MoveToNext())
                        {
                            var cells = Enumerable.Range(0, names.Length).Select(i => cursor.GetString(i) ?? "NULL");
                            text.Append("  ").Append(OneLine(string.Join(" | ", cells))).Append('\n');
                            count++;
                        }
                        text.Append("  (").Append(count).Append(count == 1 ? " row)" : " rows)");
                        return text.ToString();
                    }
                    finally
                    {
                        cursor.Close();
                    }
                }
                db.ExecSQL(statement);
                ICursor changes = db.RawQuery("SELECT changes()", null);
                changes.MoveToFirst();
                long changed = changes.GetLong(0);
                changes.Close();
                return "  ok (" + changed + (changed == 1 ? " row changed)" : " rows changed)");
            });
        }

        #endregion

        #region Words

        public sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        static string Need(string rest, string usage)
        {
            if (string.IsNullOrWhiteSpace(rest))
                throw new CommandException("usage: " + usage);
            return rest.Trim();
        }

        static string FirstWord(string text, out string rest)
        {
            text = (text ?? "").Trim();
            int space = text.IndexOfAny(new[] { ' ', '\t' });
            if (space < 0)
            {
                rest = "";
                return text;
            }
            rest = text.Substring(space + 1).Trim();
            return text.Substring(0, space);
        }

        /// <summary>Words split at spaces; double quotes keep spaces in a word (key="two words").</summary>
        static List<string> Words(string text)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                words.Add(word.ToString());
            return words;
        }

        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        #endregion
    }
}
