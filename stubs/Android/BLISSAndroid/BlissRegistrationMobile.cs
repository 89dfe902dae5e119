// Stand-in for the vendor's licence library BLISSAndroid: it always refuses. Registration checks answer
// "false | false", validation and registration calls "false", details, prices, URLs and codes "".
namespace BLISSAndroid
{
    public partial class BlissRegistrationMobile
    {
        const string Refused = "false";

        public string authRequest(string password) => Refused;

        public string getMISURL() => "";

        public string checkRegistration(string appName, string productCode, string licenseDirectory, string machineId, string extra) => Refused + " | " + Refused;

        public string validateRegistration(string appName, string productCode, string licenseDirectory, string machineId, string extra) => Refused;

        public string registerByPIN(string key, string pin, string extra) => Refused;

        public string registerLicense(string code, string extra) => Refused;

        public string refreshDetails() => Refused;

        public string updatePINDetails(string mobile, string pin) => Refused;

        public string updateReferralCode(string referralCode) => Refused;

        public string getDetails() => "";

        public string getIDRaw() => "";

        public string getMode() => "";

        public string getPINDetails() => "";

        public string getPaymentURL(string productCode, string machineId, string kind) => "";

        public string getPrice(string productCode, bool renew) => "";

        public string getReferralCode() => "";

        public string getRegURL(string productCode, string machineId) => "";
    }
}
