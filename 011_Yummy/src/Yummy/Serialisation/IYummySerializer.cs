using Newtonsoft.Json;
using ProtoBuf;

namespace Yummy.Serialisation
{
  /// <summary>
  /// Explicit values keep the chosen method stable when it is stored or exchanged.
  /// </summary>
  public enum SerializationMethod
  {
    JSON = 1,
    Protobuf = 2,
    SystemTextJson = 3,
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
