namespace Smart_SMS.Messages
{
    /// <summary>
    /// Told when a message starts being sent, so its status can be shown.
    /// </summary>
    public interface IOnMessageStatusChangeListner
    {
        void OnMessageStatusChange();
    }
}
