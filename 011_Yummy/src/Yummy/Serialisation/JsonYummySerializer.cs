/*
 * Implements IYummySerializer on Newtonsoft.Json with one shared settings object.
 * Utils.JsonSettings hands out the same object, so any change to it affects every caller. Byte
 * forms are just the JSON text encoded and decoded as UTF-8, and the Stream pair passes those
 * bytes through LengthPrefix.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text;

namespace Yummy.Serialisation
{

    public class JsonYummySerializer : IYummySerializer
    {
        private static JsonSerializerSettings jsonSettings;
        public SerializationMethod SerializationMethod => SerializationMethod.JSON;

        public static JsonSerializerSettings JsonSettings
        {
            get
            {
                if (jsonSettings is null)
                {
                    // No type names are embedded, so the target type must come from the caller.
                    // Null members are written, unknown members are skipped on read, and output
                    // has no indentation. The camel-case resolver also renames dictionary keys,
                    // which is what ExpandoJsonConverter's capitalising read undoes. Date-like
                    // strings read into object-typed slots, such as ExpandoObject values, become
                    // DateTimeOffset rather than string.
                    jsonSettings = new JsonSerializerSettings()
                    {
                        TypeNameHandling = TypeNameHandling.None,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat,
                        DateParseHandling = DateParseHandling.DateTimeOffset,
                        DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
                        NullValueHandling = NullValueHandling.Include,
                        MissingMemberHandling = MissingMemberHandling.Ignore,
                        Formatting = Formatting.None,
                        ContractResolver = new CamelCasePropertyNamesContractResolver(),
                        Converters = [new SemVersionJsonConverter(), new ExpandoJsonConverter(), new YummyYearJsonConverter()]
                    };
                };

                return jsonSettings;
            }
        }
        public string SerializeToString<T>(T item)
        {
            return JsonConvert.SerializeObject(item, JsonSettings);
        }

        public byte[] Serialize<T>(T item)
        {
            var strData = JsonConvert.SerializeObject(item, JsonSettings);
            var data = Encoding.UTF8.GetBytes(strData);
            return data;
        }

        public object Deserialize(string data, System.Type t)
        {
            return JsonConvert.DeserializeObject(data, t, JsonSettings);
        }

        public T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data, JsonSettings);
        }

        public T Deserialize<T>(byte[] buffer)
        {
            var strData = Encoding.UTF8.GetString(buffer);
            return JsonConvert.DeserializeObject<T>(strData, JsonSettings);
        }

        public void Serialize<T>(Stream stream, T item)
        {
            LengthPrefix.Write(stream, Serialize(item));
        }

        public T Deserialize<T>(Stream stream)
        {
            return Deserialize<T>(LengthPrefix.Read(stream));
        }
    }
}
