using System.Collections.Generic;

namespace Smart_SMS.Messages
{
    /// <summary>
    /// Told when the message history has been read: the groups, or one contact's messages.
    /// </summary>
    public interface IOnMessageLoadComplete
    {
        void MessageOnLoadCompleted(List<MessageSentGroup> MsgList);
        void OnUserMessageLoadCompleted(List<MessageSentSingle> MsgList);
    }
}
