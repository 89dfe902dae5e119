namespace Smart_SMS.ImageFeed
{
    /// <summary>
    /// One image of the weblink profile: its address and its number on the server.
    /// </summary>
    public class ImageFeedParam
    {
        public string ImageUrl { get; set; }
        public int ImgId { get; set; }
    }
}
