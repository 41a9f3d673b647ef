/*
 * Lets Newtonsoft.Json write and read ExpandoObject values as flat JSON objects. Writing copies
 * the object's key/value pairs into a plain dictionary and serializes that, so the serializer's
 * naming rules apply to the keys. With JsonYummySerializer's camel-case resolver, a key Name goes
 * out as name. Reading turns the JSON object back into a dictionary and upper-cases the first
 * letter of each key, so that round trip restores Name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;

namespace Yummy.Serialisation
{
    public class ExpandoJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var collection = new Dictionary<string, object>();
            foreach (dynamic item in (dynamic)value)
            {
                collection.Add(item.Key, item.Value);
            }
            serializer.Serialize(writer, collection);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {

            // A JSON null gives a null dictionary, which reads back as null.
            var values = serializer.Deserialize<Dictionary<string, object>>(reader);
            if (values == null)
                return null;
            dynamic result = new ExpandoObject();

            foreach (var kvp in values)
            {
                var name = unCamel(kvp.Key);
                ((IDictionary<string, object>)result).Add(name, kvp.Value);
            }

            return result;

        }

        /// <summary>
        /// Requires a non-empty key, since index 0 is read unconditionally: "x" becomes "X" and
        /// "userId" becomes "UserId".
        /// </summary>
        private string unCamel(string camelString)
        {
            StringBuilder result = new StringBuilder();

            result.Append(camelString[0].ToString().ToUpper());

            if (camelString.Length > 1)
                result.Append(camelString.Substring(1));

            return result.ToString();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(ExpandoObject).Equals(objectType);
        }

        public override bool CanWrite { get { return true; } }
    }
}
