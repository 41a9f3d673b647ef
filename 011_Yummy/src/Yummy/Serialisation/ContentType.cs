/*
 * Maps a SerializationMethod to the content-type string sent with its data.
 * Utils.GetSerializer(string) compares incoming strings against the same three literals, written
 * out again there, so changing a value here means changing it there too.
 */
namespace Yummy.Serialisation
{
    public struct ContentType
    {
        public const string Json = "application/json";
        public const string Protobuf = "application/protobuf";
        public const string SystemTextJson = "application/systemtextjson";

        public static string GetFromSerializationMethod(SerializationMethod method)
        {
            switch (method)
            {
                case SerializationMethod.JSON:
                    return Json;
                case SerializationMethod.Protobuf:
                    return Protobuf;
                case SerializationMethod.SystemTextJson:
                    return SystemTextJson;
                default:
                    return "pile of crap";
            }
        }
    }
}
