using System;
using System.Buffers.Binary;
using System.Text;
using ibex4.intermediateformat;

namespace ibex4.io
{
	/// <summary>
	/// Reads from the storage location's byte array by its own position, independent of any stream.
	/// </summary>
	internal class FIntermediateFormatReader
	{
		private long Position;
		private FStorageLocation StorageLocation;

		public FIntermediateFormatReader(FStorageLocation InStorageLocation, long InPosition = 0)
		{
			StorageLocation = InStorageLocation;
			Position = InPosition;
		}

		public void close()
		{
		}

		public long getCurrentPosition()
		{
			return Position;
		}

		public void SetCurrentPosition(long NewPos)
		{
			Position = NewPos;
		}

		public void seekFromBeginning(long offset)
		{
			Position = offset;
		}

		public byte readByte()
		{
			return StorageLocation.Data[Position++];
		}

		/// <summary>
		/// Integers are little-endian, matching the writer's binary output.
		/// </summary>
		public int readInt()
		{
			var Value = BinaryPrimitives.ReadInt32LittleEndian(
				new ReadOnlySpan<byte>(StorageLocation.Data, (int)Position, 4));
			Position += 4;
			return Value;
		}

		public byte readMarker()
		{
			var Value = StorageLocation.Data[Position];
			Position += 1;
			return Value;
		}
		/// <summary>
		/// Decodes a 7-bit-encoded length: each byte holds 7 bits with the high bit meaning more
		/// follows; e.g. bytes 0xAC 0x02 give 300.
		/// </summary>
		public long Read7BitEncodedInt64()
		{
			ulong result = 0; // result is built up 7 bits at a time
			byte byteReadJustNow;

			// Check for a corrupted stream.  Read a max of 10 bytes.
			for (int shift = 0; shift < 9 * 7; shift += 7) // 9=“sizeof(Int64)“
			{

				// ReadByte handles end of stream cases for us.
				byteReadJustNow = this.readByte();
				result |= (byteReadJustNow & 0x7FUL) << shift;
				if (byteReadJustNow <= 0x7F)
				{

					return (long)result; // early exit
				}
			} // for

			// Make sure that all the data is consumed when there are no
			// more value bytes to consume.
			byteReadJustNow = this.readByte();
			// The tenth byte may hold only the top bit of a 64-bit value; anything larger is
			// rejected.
			if (byteReadJustNow > 0x01)
			{

				throw new FormatException();
			}
			result |= (ulong)byteReadJustNow << (9 * 7);
			return (long)result;
		}

		/// <summary>
		/// Reads a length prefix followed by that many UTF-8 bytes, the layout written by the
		/// writer's string output.
		/// </summary>
		public string readString()
		{
			var Length = Read7BitEncodedInt64();
			var span = new ReadOnlySpan<byte>(StorageLocation.Data, (int)Position, (int)Length);
			var str = Encoding.UTF8.GetString(span);
			Position += Length;
			return str;
		}
	}
}
