using System.IO.Compression;

namespace ibex4.zip
{
	/// <summary>
	/// The settings of a zlib (RFC 1950) compressor, reused across streams: each DeflaterOutputStream
	/// made with it compresses at its level. The compression itself is done by
	/// System.IO.Compression.ZLibStream.
	/// </summary>
	internal class Deflater
	{
		private readonly CompressionLevel _level = CompressionLevel.Optimal;

		public CompressionLevel Level
		{
			get { return _level; }
		}

		/// <summary> Readies the deflater for a new stream. Nothing is kept between streams, as
		/// each DeflaterOutputStream starts its own zlib stream.</summary>
		public void Reset()
		{
		}
	}
}
