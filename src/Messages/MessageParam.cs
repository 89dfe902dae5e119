/*
 * Holds one message record's fields as plain settable properties: ids, plan, flag, type, text,
 * category, and detail text and image.
 */
namespace Smart_SMS.Messages
{
    public class MessageParam
    {
        public int Id { get; set; }
        public string ServerId { get; set; }
        public string PlanId { get; set; }
        public int Flag{ get; set; }
        public int TypeId{ get; set; }
        public string Messages { get; set; }
        public string Cayegory { get; set; }
        public string MessagesDetails { get; set; }
        public string MessagesDetailsImage { get; set; }
    }
}
