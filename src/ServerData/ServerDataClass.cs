/*
 * Maps the profile JSON returned by the server onto ServerDataClass and back again. FromJson and
 * the ToJson extension both go through Converter.Settings. The id and image_status fields arrive
 * as JSON strings and pass through ParseStringConverter by attribute, whichever settings are used.
 * Dates are left unparsed by the reader and handed to an ISO converter that treats values without
 * an offset as UTC.
 */
namespace Smart_SMS.ServerData
{
    using System;
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class ServerDataClass
    {
        /// <summary>
        /// Because the converter is bound by attribute, it applies even when a caller deserializes
        /// with default settings, as ServerMenus does.
        /// </summary>
        [JsonProperty("id")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("post")]
        public string Post { get; set; }

        [JsonProperty("photo")]
        public string Photo { get; set; }

        [JsonProperty("facebook")]
        public string Facebook { get; set; }

        [JsonProperty("instagram")]
        public string Instagram { get; set; }

        [JsonProperty("youtube")]
        public string Youtube { get; set; }

        [JsonProperty("linkedin")]
        public string Linkedin { get; set; }

        [JsonProperty("twitter")]
        public string Twitter { get; set; }

        [JsonProperty("image_status")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long ImageStatus { get; set; }

        [JsonProperty("tag_line")]
        public string TagLine { get; set; }

        [JsonProperty("tag_heading")]
        public string TagHeading { get; set; }

        [JsonProperty("tag_sub_heading")]
        public string TagSubHeading { get; set; }

        [JsonProperty("tag_photo")]
        public string TagPhoto { get; set; }

        [JsonProperty("image_one")]
        public string ImageOne { get; set; }

        [JsonProperty("image_two")]
        public string ImageTwo { get; set; }

        [JsonProperty("image_three")]
        public string ImageThree { get; set; }

        [JsonProperty("image_four")]
        public string ImageFour { get; set; }

        [JsonProperty("image_five")]
        public string ImageFive { get; set; }

        [JsonProperty("image_six")]
        public string ImageSix { get; set; }

        [JsonProperty("image_seven")]
        public string ImageSeven { get; set; }

        [JsonProperty("image_eight")]
        public string ImageEight { get; set; }

        /// <summary>
        /// When read through Converter.Settings, a timestamp written without an offset gets offset
        /// zero.
        /// </summary>
        [JsonProperty("dateadded")]
        public DateTimeOffset Dateadded { get; set; }

        public static ServerDataClass FromJson(string json) => JsonConvert.DeserializeObject<ServerDataClass>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this ServerDataClass self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// DateParseHandling.None stops the reader from turning date-like strings into DateTime
        /// first, so the IsoDateTimeConverter sees the raw text. Metadata properties such as $type
        /// are not interpreted as metadata.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }

    internal class ParseStringConverter : JsonConverter
    {
        /// <summary>
        /// This is only consulted when the converter sits in a settings list; through the
        /// attributes here it is applied to the two long properties directly.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(long) || t == typeof(long?);

        /// <summary>
        /// Reads the token as a string and parses it: "42" becomes 42L, while "4.5" or "abc"
        /// throws.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            if (long.TryParse(value, out long l))
            {
                return l;
            }
            throw new Exception("Cannot unmarshal type long");
        }

        /// <summary>
        /// Writes the value back as a JSON string, so 42 becomes "42", matching the format in which
        /// the server sends it.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (long)untypedValue;
            serializer.Serialize(writer, value.ToString());
            return;
        }

        public static readonly ParseStringConverter Singleton = new ParseStringConverter();
    }
}
