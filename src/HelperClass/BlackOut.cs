/*
 * Plain record holding a count, id, string date, time, day and integer flag.
 */
namespace Smart_SMS.HelperClass
{
    public class BlackOut
    {
        public int Count { get; set; }

        public int Id { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Day { get; set; }
        public int Flag { get; set; }

    }
}
