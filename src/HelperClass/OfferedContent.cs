/*
 * Maps the upper-case JSON keys of an offer to properties through JsonProperty, for
 * Newtonsoft.Json. Flags such as SHOW, EVERYTIME, SHOWBUTTON1 and SHOWBUTTON2 stay strings rather
 * than booleans, so readers compare their text.
 */
using System;
using Newtonsoft.Json;
namespace Smart_SMS.HelperClass {
    public class OfferedContent  {
        [JsonProperty("SHOW")]
        public string Show { get; set; }
        [JsonProperty("HEADER")]
        public string Header { get; set; }
        [JsonProperty("TITLE")]
        public string Title { get; set; }
        [JsonProperty("EVERYTIME")]
        public string Everytime { get; set; }
        [JsonProperty("SCOMBCHECK")]
        public string Scombcheck { get; set; }
        /// <summary>
        /// IMAGEURL, BUTTON1URL and BUTTON2URL are read into System.Uri values rather than strings.
        /// </summary>
        [JsonProperty("IMAGEURL")]
        public Uri Imageurl { get; set; }
        [JsonProperty("BUTTON1TEXT")]
        public string Button1Text { get; set; }
        [JsonProperty("BUTTON2TEXT")]
        public string Button2Text { get; set; }
        [JsonProperty("BUTTON1URL")]
        public Uri Button1Url { get; set; }
        [JsonProperty("BUTTON2URL")]
        public Uri Button2Url { get; set; }
        [JsonProperty("SHOWBUTTON1")]
        public string Showbutton1 { get; set; }
        [JsonProperty("SHOWBUTTON2")]
        public string Showbutton2 { get; set; }
        /// <summary>
        /// The payment fields stay plain strings, paired with the button texts and links above.
        /// </summary>
        [JsonProperty("BUTTON1PAYMENT")]
        public string Button1Payment { get; set; }
        [JsonProperty("BUTTON2PAYMENT")]
        public string Button2Payment { get; set; }
        [JsonProperty("DIALOGTEXT")]
        public string Dialogtext { get; set; }
    }
}
