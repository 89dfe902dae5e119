namespace Smart_SMS.Activities
{
    /// <summary>
    /// The caller lists, as App.ExceptionType holds them.
    /// </summary>
    public enum ExceptionType
    {
        WhiteListed = 2,
        BlackListed = 3
    }
}
