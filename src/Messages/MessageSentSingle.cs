/*
 * Plain data for one message in a conversation: recipient, number, text, send times, SIM used and
 * status.
 */
namespace Smart_SMS.Messages
{
    public class MessageSentSingle
    {
        public int Id { get; set; }
        public string MessageTo { get; set; }
        public string MobileNumber { get; set; }
        public string Messages { get; set; }
        public string SentAt { get; set; }
        public string SentOn { get; set; }
        public string BySim { get; set; }
        public string MsgStatus { get; set; }
    }
}
