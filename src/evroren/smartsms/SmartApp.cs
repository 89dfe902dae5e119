namespace evroren.smartsms
{
    /// <summary>
    /// Gives the error log that TopExceptionHandler writes, to be shared from About.
    /// </summary>
    public class SmartApp
    {
        /// <summary>
        /// The file may not exist yet; callers check Exists before sharing it.
        /// </summary>
        public Java.IO.File CreateLog()
        {
            // The paths are set on first use, as ProcessLog does.
            if (string.IsNullOrEmpty(Smart_SMS.App.AppDumpFilePath))
                _ = Smart_SMS.App.ConfigurePath;

            return new Java.IO.File(Smart_SMS.App.AppDumpFilePath);
        }
    }
}
