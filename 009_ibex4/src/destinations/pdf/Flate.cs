/*
 * Compresses and decompresses PDF stream bytes in memory. Compression goes through the library's
 * DeflaterOutputStream, and decompression reads zlib-wrapped data through .NET's ZLibStream.
 */
using ibex4.zip;
using System.IO;
using System.IO.Compression;

namespace ibex4.destinations.pdf
{
    class Flate
    {
        public static byte[] compress(byte[] data)
        {
            MemoryStream outStream = new MemoryStream();
            DeflaterOutputStream deflateStream = new DeflaterOutputStream(outStream);
            deflateStream.Write(data, 0, data.Length);
            // Closing flushes the last compressed bytes, so ToArray must come after it.
            deflateStream.Close();
            return outStream.ToArray();
        }

        public static byte[] compress(Deflater deflater, byte[] data)
        {
            // The reset lets one Deflater be reused across calls without carrying state over from
            // the previous stream.
            deflater.Reset();

            MemoryStream outStream = new MemoryStream();
            DeflaterOutputStream deflateStream = new DeflaterOutputStream(deflater, outStream);
            deflateStream.Write(data, 0, data.Length);
            deflateStream.Close();
            return outStream.ToArray();
        }

        public static byte[] uncompress(byte[] data)
        {
            MemoryStream outStream = new MemoryStream();
            ZLibStream inflateStream = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress);
            byte[] buffer = new byte[4096];
            int count;
            // Reads in 4096-byte chunks until Read returns 0, appending each chunk to the output.
            while ((count = inflateStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                outStream.Write(buffer, 0, count);
            }
            inflateStream.Close();
            return outStream.ToArray();
        }
    }
}
