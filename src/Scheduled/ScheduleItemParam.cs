/*
 * Holds one scheduled-message row as strings for the list adapters; Id keys their SQL, while
 * ScheduleId travels in the resend broadcast.
 */
namespace Smart_SMS.Scheduled
{
    public class ScheduleItemParam
    {
        public string Id {get; set;}
        public string ScheduleId { get; set; }
        public string ScheduleMessages { get; set; }
        public string ScheduleNumbers { get; set; }
        public string ScheduleTime { get; set; }
        public string ScheduleDate { get; set; }
        public string SimUsed { get; set; }
        public string SimName { get; set; }
        public string Status { get; set; }
        public bool IsSent { get; set; }
    }
}
