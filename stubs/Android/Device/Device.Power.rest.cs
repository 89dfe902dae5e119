// Stand-in for the phone's battery optimisation settings: the apps exempt from it, and the system dialog that
// answers an app's ACTION_REQUEST_IGNORE_BATTERY_OPTIMIZATIONS (the user allows unless a setting refuses).
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android
{
    public static partial class Device
    {
        /// <summary>Packages exempt from battery optimisation (a setting; none at first, as on a new phone).</summary>
        public static readonly HashSet<string> BatteryOptimizationExempt = new HashSet<string>();

        /// <summary>When set, the user declines the dialog asking to exempt the app.</summary>
        public static bool RefuseBatteryExemption;

        public static bool IsBatteryOptimizationExempt(string packageName)
        {
            lock (BatteryOptimizationExempt) return packageName != null && BatteryOptimizationExempt.Contains(packageName);
        }

        /// <summary>The system's dialog for REQUEST_IGNORE_BATTERY_OPTIMIZATIONS with data "package:name": allowing exempts
        /// the package and answers Ok, declining answers Canceled.</summary>
        static OutsideAnswer AnswerBatteryDialog(Intent intent)
        {
            if (intent.Action != Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations || intent.Data?.Scheme != "package")
                return null;
            if (RefuseBatteryExemption)
                return new OutsideAnswer { ResultCode = Result.Canceled };
            lock (BatteryOptimizationExempt) BatteryOptimizationExempt.Add(intent.Data.SchemeSpecificPart);
            return new OutsideAnswer { ResultCode = Result.Ok };
        }

        /// <summary>Installs the dialog; Context's static initialisation calls this once, before any app component runs.</summary>
        internal static bool InstallBatteryDialog()
        {
            OutsideApps.Add(AnswerBatteryDialog);
            Reset += () =>
            {
                lock (BatteryOptimizationExempt) BatteryOptimizationExempt.Clear();
                RefuseBatteryExemption = false;
            };
            return true;
        }
    }
}
