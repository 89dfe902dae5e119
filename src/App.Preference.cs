namespace Smart_SMS
{
    public partial class App
    {
        public static ZALROVIAAndroid.ZalroviaRegistrationMobile Zalrovia
        {
            // Like Bliss, each access builds a new object.
            get
            {
                return new ZALROVIAAndroid.ZalroviaRegistrationMobile();
            }
        }

        /// <summary>
        /// Values stored in EXCEPTIONCONTACTS.CALLTYPEFLAG.
        /// </summary>
        public class Preference
        {
            public enum CallType
            {
                Incoming = 1,
                Outgoing = 2,
                Both = 3
            }
        }
    }
}
