/*
 * Plain data for one conversation row in the group lists. Flags selects its list and is passed on
 * to load that contact's messages.
 */
using System;

namespace Smart_SMS.Messages
{
    public class MessageSentGroup
    {
        public int Id { get; set; }
        public int Flags { get; set; }
        public string MessageTo { get; set; }
        public string MobileNumber { get; set; }
        public string Messages { get; set; }
        public string SentAt { get; set; }
        public string SentOn { get; set; }
        public string BreifDay { get; set; }
        public bool ShouldBreifDayDisplay { get; set; }
        public string DateOrTime { get; set; }
    }
}
