/*
 * Appends markers, ints and strings to the MemoryX stream of an FStorageLocation through a
 * BinaryWriter. Ints go out little-endian and strings as UTF-8 with a 7-bit-encoded length prefix,
 * the layout that FIntermediateFormatReader decodes with readInt and readString.
 */
using System.Buffers.Binary;
using System.IO;
using System.Text;
using ibex4.destinations.pdf;
using ibex4.intermediateformat;

namespace ibex4.io
{
	internal class FIntermediateFormatWriter
	{
		private Stream _impl;
		private BinaryWriter _impl_for_writing;

		public FIntermediateFormatWriter(FStorageLocation StorageLocation)
		{
			_impl = StorageLocation.MemoryX;
			_impl_for_writing = new BinaryWriter(_impl, Encoding.UTF8);
		}

		public void writeMarker(byte value)
		{
			_impl_for_writing.Write(value);
		}

		public void writeInt(int value)
		{
			_impl_for_writing.Write(value);
		}

		public void writeString(string value)
		{
			_impl_for_writing.Write(value);
		}
		public void flush()
		{
		}
		/// <summary>
		/// Closing a BinaryWriter built without leaveOpen also closes the MemoryX stream under it.
		/// </summary>
		public void close()
		{
			_impl_for_writing.Close();
		}
		/// <summary>
		/// Seeking by 0 from the current position returns the stream's current position without
		/// moving it.
		/// </summary>
		public long getCurrentPosition()
		{
			return _impl.Seek(0, SeekOrigin.Current);
		}
	}
}
