using ibex4.zip;
using System.IO;

namespace ibex4.destinations.pdf
{
    class Flate
    {
        public static byte[] compress(byte[] data)
        {
            MemoryStream outStream = new MemoryStream();
            DeflaterOutputStream deflateStream = new DeflaterOutputStream(outStream);
            deflateStream.Write(data, 0, data.Length);
            deflateStream.Close();
            return outStream.ToArray();
        }

        public static byte[] compress(Deflater deflater, byte[] data)
        {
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
            DeflaterOutputStream deflateStream = new DeflaterOutputStream(outStream);
            deflateStream.Write(data, 0, data.Length);
            deflateStream.Flush();
            deflateStream.Close();
            return outStream.ToArray();
        }
    }
}
