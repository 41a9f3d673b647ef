/*
 * Wraps protobuf-net serialization of any type to byte arrays, Base64 strings or streams. Each
 * item written to a stream is preceded by a fixed four-byte big-endian length. The static
 * constructor runs before the class is first used and registers a surrogate, so DateTimeOffset
 * values are stored as round-trip strings.
 */
using ProtoBuf;
using ProtoBuf.Meta;

namespace Talredex;

public class TalredexProtobufSerializer
{

    static TalredexProtobufSerializer()
    {
        ProtoBuf.Meta.RuntimeTypeModel.Default
                  .Add(typeof(DateTimeOffset), false)
                  .SetSurrogate(typeof(DateTimeOffsetSurrogate));

        // Builds the DateTimeOffset serializer up front, once the surrogate is registered.
        ProtoBuf.Serializer.PrepareSerializer<DateTimeOffset>();
    }

    public string SerializeToString<T>(T item)
    {
        var buffer = Serialize(item);
        return Convert.ToBase64String(buffer);
    }

    public byte[] Serialize<T>(T item)
    {
        using (var ms = new MemoryStream())
        {
            ProtoBuf.Serializer.Serialize(ms, item);
            return ms.ToArray();
        }
    }


    /// <summary>
    /// The length prefix lets several items share one stream; read them back with the Stream
    /// overload of Deserialize.
    /// </summary>
    public void Serialize<T>(System.IO.Stream stream, T item)
    {
        ProtoBuf.Serializer.SerializeWithLengthPrefix(stream, item, PrefixStyle.Fixed32BigEndian);
    }
    /// <summary>
    /// Reverses SerializeToString by decoding Base64 and then reading the bytes as one unprefixed
    /// message.
    /// </summary>
    public object Deserialize(string data, Type t)
    {
        var buffer = System.Convert.FromBase64String(data);
        return Deserialize(buffer, t);

    }

    public T Deserialize<T>(string data)
    {
        var buffer = System.Convert.FromBase64String(data);
        return Deserialize<T>(buffer);
    }

    public T Deserialize<T>(byte[] buffer)
    {
        using (var ms = new MemoryStream(buffer))
        {
            ms.Position = 0;
            return ProtoBuf.Serializer.Deserialize<T>(ms);
        }
    }

    /// <summary>
    /// Reads the whole buffer as a single message with no length prefix, matching the byte-array
    /// Serialize.
    /// </summary>
    public object Deserialize(byte[] buffer, Type t)
    {
        using (var ms = new MemoryStream(buffer))
        {
            ms.Position = 0;
            return ProtoBuf.Serializer.Deserialize(t, ms);
        }
    }

    /// <summary>
    /// Reads one length-prefixed item and leaves the stream positioned for the next one.
    /// </summary>
    public T Deserialize<T>(Stream stream)
    {
        return ProtoBuf.Serializer.DeserializeWithLengthPrefix<T>(stream, PrefixStyle.Fixed32BigEndian);
    }


}

[ProtoContract]
public class DateTimeOffsetSurrogate
{
    [ProtoMember(1)]
    public string? DateTimeString { get; set; }

    public static implicit operator DateTimeOffsetSurrogate(System.DateTimeOffset value)
    {
        // The "o" format keeps full precision and the UTC offset, so the value parses back
        // unchanged.
        return new DateTimeOffsetSurrogate { DateTimeString = value.ToString("o") };
    }

    public static implicit operator System.DateTimeOffset(DateTimeOffsetSurrogate value)
    {
        // Parse throws if the stored string is null or malformed.
        return System.DateTimeOffset.Parse(value.DateTimeString!);
    }
}
