namespace Smart_SMS.HelperClass
{
    /// <summary>
    /// Told when the list has scrolled to its end, so the next page can be read.
    /// </summary>
    public interface IOnOffsetComplete
    {
        void RefreshAgain();
    }
}
