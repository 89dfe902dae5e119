/*
 * JSON root whose "BLSMS" property Newtonsoft.Json deserializes into an OfferedContent.
 */
using Newtonsoft.Json;

namespace Smart_SMS.HelperClass
{
    public class OfferClass
    {
        [JsonProperty("BLSMS")]
        public OfferedContent Blsms { get; set; }
    }
}
