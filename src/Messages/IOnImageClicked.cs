namespace Smart_SMS.Messages
{
    /// <summary>
    /// Told which photo of a list was tapped.
    /// </summary>
    public interface IOnImageClicked
    {
        void ImageClicked(int Position);
    }
}
