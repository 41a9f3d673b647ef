/*
 * Implements IYummySerializer on System.Text.Json, sharing one options object across all calls and
 * instances. The options start from the web defaults, which give camel-case property names and
 * case-insensitive matching on read, and add converters for SemVersion, YummyYear and decimal.
 * Text, byte and Stream forms all use those options. The Stream pair passes the UTF-8 bytes
 * through LengthPrefix, and Deserialize<T>(Stream) reads back what LengthPrefix.Write put there.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Yummy.Serialisation
{
    public class JsonSystemTextSerializer : IYummySerializer
    {
        private static JsonSerializerOptions jsonSettings;
        public SerializationMethod SerializationMethod => SerializationMethod.SystemTextJson;

        public static JsonSerializerOptions JsonSettings
        {
            get
            {
                // Built on first access. System.Text.Json locks options once they have been used,
                // so converters cannot be added to this instance afterwards.
                if (jsonSettings is null)
                {
                    jsonSettings = new JsonSerializerOptions(JsonSerializerDefaults.Web)//we use default options for web
                    {
                        Converters = { new SemVersionConverter(), new YummyYearConverter(),new DecimalJsonConverter() }
                    };
                };

                return jsonSettings;
            }
        }

        public string SerializeToString<T>(T item)
        {
            return JsonSerializer.Serialize(item, JsonSettings);
        }

        public byte[] Serialize<T>(T item)
        {
            var data = JsonSerializer.SerializeToUtf8Bytes(item, JsonSettings);
            return data;
        }

        public object Deserialize(string data, System.Type t)
        {
            return JsonSerializer.Deserialize(data, t, JsonSettings);
        }

        public T Deserialize<T>(string data)
        {
            return JsonSerializer.Deserialize<T>(data, JsonSettings);
        }

        public T Deserialize<T>(byte[] buffer)
        {
            var dataSpan = new ReadOnlySpan<byte>(buffer);
            return JsonSerializer.Deserialize<T>(dataSpan, JsonSettings);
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
