/*
 * Data holder for a message text with separate Id and DbId values, integer type, source-type and
 * flag codes, and a selection state.
 */
namespace Smart_SMS.HelperClass
{
    public class DynamicMessage
    {
        public int Id { get; set; }
        public int DbId { get; set; }
        public string MessageText { get; set; }
        public int Types { get; set; }
        public int FromTypes { get; set; }
        public int Flag { get; set; }
        public bool IsChecked { get; set; }
        

    }
}
