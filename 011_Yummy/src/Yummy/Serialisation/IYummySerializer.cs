using Newtonsoft.Json;
using ProtoBuf;

namespace Yummy.Serialisation
{
  /// <summary>
  /// Explicit values keep the chosen method stable when it is stored or exchanged. The other
  /// names the clients use stand for one of the three methods: the JSON names for Newtonsoft
  /// (camelCase), the binary names for protobuf.
  /// </summary>
  public enum SerializationMethod
  {
    JSON = 1,
    Protobuf = 2,
    SystemTextJson = 3,

    Json = JSON, Newtonsoft = JSON, Newton = JSON, JsonCamelCase = JSON, IRI = JSON,
    MetroJSON = SystemTextJson, JsonOptim = SystemTextJson,
    Proto = Protobuf, Binary = Protobuf, Bson = Protobuf, MessagePack = Protobuf, MemoryPack = Protobuf, Pack = Protobuf, Yummy = Protobuf,
  }

  /// <summary>
  /// Text and binary entry points over whichever format SerializationMethod reports.
  /// </summary>
  public interface IYummySerializer
  {

    string SerializeToString<T>(T item);
    T Deserialize<T>(string data);
    object? Deserialize(string data, Type t);

    byte[] Serialize<T>(T item);

    void Serialize<T>(Stream stream, T item);

    /// <summary>
    /// Binary and stream reads return nullable results, unlike the string overload.
    /// </summary>
    T? Deserialize<T>(byte[] buffer);

    T? Deserialize<T>(Stream stream);

    SerializationMethod SerializationMethod { get; }
  }
}
