namespace Smart_SMS.Messages
{
    /// <summary>
    /// Asked to read its list again after a message has been sent.
    /// </summary>
    public interface IRequestRefresh
    {
        void OnRequestRefresh();
    }
}
