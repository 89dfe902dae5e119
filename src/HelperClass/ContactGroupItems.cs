/*
 * Contact group data: id, name, checked state, color and numbers.
 */
namespace Smart_SMS.HelperClass
{
    public class ContactGroupItems
    {
        public int Id;
        public string GroupName;
        public bool IsChecked;
        public string Color;
        public string MobileNumbers;
    }
}
