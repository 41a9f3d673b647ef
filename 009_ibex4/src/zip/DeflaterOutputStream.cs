using System;
using System.IO;
using System.IO.Compression;

namespace ibex4.zip
{
	/// <summary>
	/// Writes the bytes given to it to the base stream as one zlib stream (2-byte header, deflate
	/// data, Adler-32), the form a PDF FlateDecode filter reads. Close finishes the stream and closes
	/// the base stream.
	/// </summary>
	internal class DeflaterOutputStream : Stream
	{
		private readonly ZLibStream _zlib;

		public DeflaterOutputStream(Stream baseOutputStream) : this(new Deflater(), baseOutputStream)
		{
		}

		public DeflaterOutputStream(Deflater deflater, Stream baseOutputStream)
		{
			_zlib = new ZLibStream(baseOutputStream, deflater.Level, false);
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return _zlib.CanWrite; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_zlib.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			_zlib.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_zlib.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
