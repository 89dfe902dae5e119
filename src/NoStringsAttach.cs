/*
 * Holds shared text as public static fields: labels, setting keys, flag words, separator
 * characters and one format string. The fields are not readonly, so an assignment anywhere changes
 * the value every reader sees.
 */
namespace Smart_SMS
{
    /// <summary>
    /// Smart Text SMS static Texts
    /// </summary>
    public class NoStringsAttach
    {
        public NoStringsAttach()
        {
        }

        public static string EmptyString = "";
        public static string Info = "Info";
        public static string AndroidDataPath = "Android/data/";
        public static string AgentBusiness = "Insurance Advisor";
        /// <summary>
        /// Joins four arguments with newlines, so string.Format with four values gives four lines;
        /// fewer than four arguments throws a FormatException.
        /// </summary>
        public static string SignatureFormat = "{0}\n{1}\n{2}\n{3}";
        public static string Ids = "id";
        public static string Cid = "CID";
        public static string PlanParams = "PlanParams";
        public static string PlanParamsValues = "PlanParamsValues";
        public static string AppMode = "AppMode";
        public static string NoData = "NO DATA";
        public static string True = "true";
        public static string Two = "2";
        public static string False = "false";
        public static string Connect = "connect";
        public static string Combo = "COMBO";
        /// <summary>
        /// Two false words joined by a pipe with a space on each side.
        /// </summary>
        public static string FalseReturnValues = "false | false";
        public static string InvalidRegistration = "Invalid registration";
        public static string User = "User";
        public static string NumericOne = "1";
        public static string NumericTwo = "2";
        public static string RenewalDue = "RenewalDue";
        public static string LicenseError = "LicenseError";
        public static string CriticalError = "errfalse";
        /// <summary>
        /// Written in Android resource reference syntax for a style.
        /// </summary>
        public static string Theme = "@style/MyTheme.Splash";
        public static string Exclamation = "!";
        /// <summary>
        /// Single characters, suited to char-based calls such as string.Split.
        /// </summary>
        public static char Pipe = '|';
        public static char Tilde = '~';
        public static char Dash = '-';
        public static string AppPassword = "<APP_PASSWORD>";
        public static string InvalidReg = "Invalid registration";
        /// <summary>
        /// Lowercase key names, unlike PlanParams or AppMode above.
        /// </summary>
        public static string Title = "title";
        public static string Image = "image";
        public static string Action = "action";
        public static string ActionDestination = "action_destination";
        public static string Body = "body";
        public static string Url = "url";
        public static string Success = "successfully";
    }
}
