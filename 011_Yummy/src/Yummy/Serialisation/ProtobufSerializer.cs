/*
 * Implements IYummySerializer with protobuf-net, so types must carry protobuf contracts such as
 * those in Yummy.Sync. The string forms turn the binary output into Base64 and decode it back
 * before reading. The Stream pair uses protobuf-net's own four-byte big-endian length prefix
 * rather than LengthPrefix. DateTimeOffset is registered once, in the static constructor, with a
 * surrogate that carries it as text.
 */
using ProtoBuf;
using System;
using System.IO;

namespace Yummy.Serialisation
{
    public class ProtobufSerializer : IYummySerializer
    {

        /// <summary>
        /// Runs before the first instance is created. This puts the surrogate in place before any
        /// DateTimeOffset member, such as SyncBatch.RequestedAt, is written or read through this
        /// class.
        /// </summary>
        static ProtobufSerializer()
        {
            // we need to handle DateTimeOffset.
            ProtoBuf.Meta.RuntimeTypeModel.Default
            .Add(typeof(DateTimeOffset), false)
            .SetSurrogate(typeof(DateTimeOffsetSurrogate));

            ProtoBuf.Serializer.PrepareSerializer<DateTimeOffset>();
        }
        public SerializationMethod SerializationMethod => SerializationMethod.Protobuf;


        public string SerializeToString<T>(T item)
        {
            var data = Serialize(item);
            return Convert.ToBase64String(data);
        }

        public byte[] Serialize<T>(T item)
        {
            using (var stream = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(stream, item);
                return stream.ToArray();
            }
        }

        public void Serialize<T>(Stream stream, T item)
        {
            ProtoBuf.Serializer.SerializeWithLengthPrefix<T>(stream, item, PrefixStyle.Fixed32BigEndian);
        }

        public object Deserialize(string data, System.Type t)
        {
            var buffer = Convert.FromBase64String(data);
            return Deserialize(buffer, t);
        }

        public T Deserialize<T>(string data)
        {
            var buffer = Convert.FromBase64String(data);
            return Deserialize<T>(buffer);
        }

        public T Deserialize<T>(byte[] buffer)
        {
            using (var stream = new MemoryStream(buffer))
            {
                stream.Position = 0;
                return ProtoBuf.Serializer.Deserialize<T>(stream);
            }
        }
        public object Deserialize(byte[] buffer, System.Type t)
        {
            using (var stream = new MemoryStream(buffer))
            {
                stream.Position = 0;
                return ProtoBuf.Serializer.Deserialize(t, stream);
            }
        }

        public T Deserialize<T>(Stream stream)
        {

            return ProtoBuf.Serializer.DeserializeWithLengthPrefix<T>(stream, PrefixStyle.Fixed32BigEndian);

        }

    }

    /// <summary>
    /// Stores a DateTimeOffset as its "o" format string, which keeps the offset and full precision,
    /// and converts back with DateTimeOffset.Parse. Protobuf-net uses the two implicit operators to
    /// swap between the value and this surrogate.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute]
    public class DateTimeOffsetSurrogate
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public string DateTimeString { get; set; }

        public static implicit operator DateTimeOffsetSurrogate(DateTimeOffset value)
        {
            return new DateTimeOffsetSurrogate
            {
                DateTimeString = value.ToString("o")
            };
        }

        public static implicit operator DateTimeOffset(DateTimeOffsetSurrogate value)
        {
            return DateTimeOffset.Parse(value.DateTimeString);
        }
    }
};
