using System.Buffers.Binary;
using System.IO;

namespace Yummy.Serialisation
{
    /// <summary>
    /// Frames text serializers' items on a stream the way the protobuf serializer does: a 4-byte
    /// big-endian length, then the item's bytes, so Utils.ProcessStream can read any method.
    /// </summary>
    internal static class LengthPrefix
    {
        public static void Write(Stream stream, byte[] data)
        {
            var prefix = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(prefix, data.Length);
            stream.Write(prefix, 0, 4);
            stream.Write(data, 0, data.Length);
        }

        public static byte[] Read(Stream stream)
        {
            var prefix = new byte[4];
            stream.ReadExactly(prefix, 0, 4);
            var data = new byte[BinaryPrimitives.ReadInt32BigEndian(prefix)];
            stream.ReadExactly(data, 0, data.Length);
            return data;
        }
    }
}
