// Stand-in for the vendor's licence library ZALROVIAAndroid: it always refuses. Registration checks answer
// "false | false", requests "false".
namespace ZALROVIAAndroid
{
    public partial class ZalroviaRegistrationMobile
    {
        const string Refused = "false";

        public string checkRegistration(string appName, string productCode, string licenseDirectory, string machineId, string extra) => Refused + " | " + Refused;

        public string FormatRequest(string productCode, string licenseDirectory, string extra) => Refused;

        public string mobileFormatRequest(string extra) => Refused;

        public string requestOTPNew(string mobileNumber, string appSignature) => Refused;

        public string refreshDetails() => Refused;
    }
}
