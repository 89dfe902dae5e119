/*
 * Links a group id to a string of mobile numbers.
 */
namespace Smart_SMS.HelperClass
{
    public class ContactGroupNumbers
    {
        public int Id;
        public int GroupId;
        public string MobileNumbers;
    }
}
