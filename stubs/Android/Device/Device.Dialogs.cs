// Stand-in for the phone's window manager as it holds dialogs: the dialogs open over the activity on top (the last one
// on top, taking Back and the touches), what the user does to them (press a button by its text, set a date or time
// picker and press OK), and the windows of a destroyed activity's dialogs, which go with it (leaked, as Android says).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static partial class Device
    {
        static readonly List<Dialog> openDialogs = new List<Dialog>();
        static bool dialogHooks;

        /// <summary>A dialog came on the screen (Dialog.Show): it is recorded, and Back goes to it.</summary>
        internal static void DialogShown(Dialog dialog)
        {
            lock (openDialogs)
            {
                openDialogs.Remove(dialog);
                openDialogs.Add(dialog);
                if (!dialogHooks)
                {
                    dialogHooks = true;
                    BackHandlers.Add(DialogTakesBack);
                    ViewDescribers.Add(DescribePicker);
                    Reset += CloseAllDialogs;
                }
            }
            AddRecord("dialog", DescribeDialog(dialog), dialog);
        }

        internal static void DialogGone(Dialog dialog)
        {
            lock (openDialogs) openDialogs.Remove(dialog);
        }

        /// <summary>The dialogs open on the screen, over the activity on top, the last one on top (hidden ones are not
        /// counted).</summary>
        public static List<Dialog> Dialogs
        {
            get
            {
                DropLeakedDialogs();
                var top = CurrentActivity;
                lock (openDialogs)
                    return openDialogs.Where(d => d.IsShowing && (d.OwnerActivity == null || d.OwnerActivity == top)).ToList();
            }
        }

        /// <summary>The dialog on top, or null.</summary>
        public static Dialog TopDialog => Dialogs.LastOrDefault();

        /// <summary>Dialogs whose activity was destroyed while they were open lose their window with it.</summary>
        static void DropLeakedDialogs()
        {
            List<Dialog> leaked;
            lock (openDialogs)
            {
                leaked = openDialogs.Where(d => d.OwnerActivity != null && d.OwnerActivity.State == ActivityState.Destroyed).ToList();
                openDialogs.RemoveAll(leaked.Contains);
            }
            foreach (var dialog in leaked)
            {
                Logger?.Invoke("E/WindowManager: Activity " + dialog.OwnerActivity.GetType().FullName + " has leaked window " + dialog);
                dialog.Leak();
            }
        }

        static void CloseAllDialogs()
        {
            List<Dialog> all;
            lock (openDialogs)
            {
                all = openDialogs.ToList();
                openDialogs.Clear();
            }
            foreach (var dialog in all)
                dialog.Leak();
        }

        /// <summary>Back goes to the dialog on top: it cancels when cancelable, else Back does nothing.</summary>
        static bool DialogTakesBack()
        {
            var top = TopDialog;
            if (top == null)
                return false;
            top.OnBackPressed();
            return true;
        }

        /// <summary>The buttons a dialog shows (buttons and clickable texts with text), in screen order.</summary>
        public static List<TextView> DialogButtons(Dialog dialog)
        {
            var found = new List<TextView>();
            CollectButtons(dialog.Window.DecorView, found);
            return found;
        }

        static void CollectButtons(View view, List<TextView> found)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            if (view is TextView text && !(view is EditText) && !(view is CompoundButton) && (view is Button || view.Clickable)
                && !string.IsNullOrEmpty(text.Text))
                found.Add(text);
            if (view is ViewGroup group)
                foreach (var child in group.Children)
                    CollectButtons(child, found);
        }

        /// <summary>A dialog as a line: kind, title, message and buttons.</summary>
        public static string DescribeDialog(Dialog dialog)
        {
            var parts = new List<string> { dialog.ToString() };
            if (dialog.Window.DecorView.FindViewById(Android.Resource.Id.Message) is TextView message && message.Visibility == ViewStates.Visible
                && !string.IsNullOrEmpty(message.Text))
                parts.Add(Quote(message.Text));
            foreach (var button in DialogButtons(dialog))
                parts.Add("[" + button.Text + "]");
            return string.Join(" ", parts);
        }

        /// <summary>
        /// The user presses a button of the dialog on top by its text (case and surrounding spaces ignored): its click
        /// runs the app's handler, and an alert's button then closes the dialog. False when the button is disabled.
        /// </summary>
        public static bool PressDialogButton(string text)
        {
            var button = Run(() =>
            {
                var dialog = TopDialog ?? throw new InvalidOperationException("No dialog on the screen");
                var buttons = DialogButtons(dialog);
                return buttons.FirstOrDefault(b => string.Equals(b.Text.Trim(), (text ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                       ?? throw new ArgumentException("No button \"" + text + "\" on the dialog " + DescribeDialog(dialog));
            });
            bool done = Run(() => button.Enabled && button.Tap());
            WaitIdle();
            return done;
        }

        static T TopDialogOf<T>() where T : Dialog =>
            TopDialog as T ?? throw new InvalidOperationException("No " + typeof(T).Name + " on top of the screen");

        /// <summary>Turns the date picker dialog on top to a date (the app's listener hears it only on OK).</summary>
        public static void SetDialogDate(DateTime date)
        {
            Run(() => TopDialogOf<DatePickerDialog>().UpdateDate(date.Year, date.Month - 1, date.Day));
            WaitIdle();
        }

        /// <summary>Turns the time picker dialog on top to a time (the app's listener hears it only on OK).</summary>
        public static void SetDialogTime(int hourOfDay, int minute)
        {
            Run(() => TopDialogOf<TimePickerDialog>().UpdateTime(hourOfDay, minute));
            WaitIdle();
        }

        /// <summary>The user picks a date in the date picker dialog on top and presses OK.</summary>
        public static void PickDate(DateTime date)
        {
            SetDialogDate(date);
            PressPositive<DatePickerDialog>();
        }

        /// <summary>The user picks a time in the time picker dialog on top and presses OK.</summary>
        public static void PickTime(int hourOfDay, int minute)
        {
            SetDialogTime(hourOfDay, minute);
            PressPositive<TimePickerDialog>();
        }

        static void PressPositive<T>() where T : AlertDialog
        {
            Run(() =>
            {
                var ok = TopDialogOf<T>().GetButton((int)DialogButtonType.Positive) ?? throw new InvalidOperationException("The picker has no OK button");
                ok.Tap();
            });
            WaitIdle();
        }

        static string DescribePicker(View view)
        {
            string id = LayoutInflater.NameOfId(view.Id);
            switch (view)
            {
                case DatePicker date:
                    return "DatePicker" + (id != null ? " #" + id : "") + " " + date.DateTime.ToString("dd/MM/yyyy");
                case TimePicker time:
                    return "TimePicker" + (id != null ? " #" + id : "") + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
                default:
                    return null;
            }
        }
    }
}
