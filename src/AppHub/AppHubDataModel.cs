/*
 * Plain data shapes for one app-hub entry: an error flag plus a nested Store record of string
 * fields, filled by JSON deserialization in ApplicationHub.
 */
namespace Smart_SMS.AppHub
{
    public class AppHubItem
    {
        public bool error { get; set; }
        public Store Store { get; set; }        
    }

    public class Store
    {        
        public string AppId { get; set; }
        public string AppUse { get; set; }
        public string AppPrice { get; set; }        
        public string AppDownloadUrl { get; set; }
        public string AppPackageName { get; set; }
        public string LastUpdate { get; set; }        
    }
}
