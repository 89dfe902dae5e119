/*
 * Handles uncaught Java exceptions by writing a text report of the exception, its stack trace and
 * its direct cause to a dump file. It then passes the exception on to the handler that was the
 * default when this object was created.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Java.Lang;
using System;
using System.IO;
using static Android.App.ActivityManager;

namespace evroren.smartsms
{
    public class TopExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {

        private Thread.IUncaughtExceptionHandler DefaultUEH;

        private Android.App.Activity ActivityApp = null;
        public TopExceptionHandler(Android.App.Activity App = null)
        {
            // This is read at construction, so the object must be created before it is installed
            // as the default; otherwise it would forward to itself.
            DefaultUEH = Thread.DefaultUncaughtExceptionHandler;

            if (App != null)
                ActivityApp = App;
        }

        public void UncaughtException(Thread t, Throwable e)
        {
            StackTraceElement[] arr = e.GetStackTrace();
            string report = e.ToString() + "\n\n";
            report += "--------- Stack trace ---------\n\n";
            for (int i = 0; i < arr.Length; i++)
            {
                report += "    " + arr[i].ToString() + "\n";
            }
            report += "-------------------------------\n\n";

            // If the exception was thrown in a background thread inside
            // AsyncTask, then the actual exception can be found with getCause
            report += "--------- Cause ---------\n\n";
            // Only one level of cause is reported; a cause of the cause is left out.
            Throwable cause = e.Cause;
            if (cause != null)
            {
                report += cause.ToString() + "\n\n";
                arr = cause.GetStackTrace();
                for (int i = 0; i < arr.Length; i++)
                {
                    report += "    " + arr[i].ToString() + "\n";
                }
            }
            report += "-------------------------------\n\n";

            // With no dump directory path the report is dropped and only the forwarding happens.
            if (!string.IsNullOrEmpty(Smart_SMS.App.SimDumpDirectoryPath))
            {
                if (!Directory.Exists(Smart_SMS.App.SimDumpDirectoryPath))
                    Directory.CreateDirectory(Smart_SMS.App.SimDumpDirectoryPath);

                if (!File.Exists(Smart_SMS.App.AppDumpFilePath))
                    File.Create(Smart_SMS.App.AppDumpFilePath).Dispose();

                File.AppendAllText(Smart_SMS.App.AppDumpFilePath, report);
            }

            // Forwarding last lets the previous handler carry on with its usual handling after the
            // report is on disk.
            DefaultUEH.UncaughtException(t, e);


        }
    }
}
