/*
 * Reads and writes big-endian integers, single bytes and ASCII strings in one in-memory byte
 * array, moving one shared cursor, _offset, past each value. Reads and puts both use that cursor.
 * The put overloads that take a position save _offset, write at that position and then restore it,
 * so earlier bytes can be patched without losing the place. The buffer comes from the constructor
 * or setData, or setCapacity allocates it; no method here grows it, so every access must stay
 * inside its length.
 */
using System;
using System.Text;
using ibex4.exceptions;
using ibex4.logical;

namespace ibex4.io;

internal abstract class BinaryFileReader
{
	protected string m_fileName;

	protected byte[] m_data;

	// position in the _data we'll do the next read at:
	public int _offset;

	public string getFileName()
	{
		return m_fileName;
	}

	public BinaryFileReader()
	{
	}

	public BinaryFileReader(byte[] stream, string fileName)
	{
		m_fileName = fileName;
		// A null stream leaves m_data unset, and getCapacity then reports 0.
		if (stream != null)
			m_data = stream;
	}

	
	public void setData(byte[] data)
	{
		m_data = data;
	}

	/// <summary>
	/// On a little-endian host, whose order BitConverter follows, reversing the four bytes makes
	/// this a big-endian read: bytes 00 00 01 02 at _offset give 258.
	/// </summary>
	public uint readUnsignedLong32()
	{
		byte[] numBytes = new byte[4];
		numBytes[0] = m_data[_offset + 3];
		numBytes[1] = m_data[_offset + 2];
		numBytes[2] = m_data[_offset + 1];
		numBytes[3] = m_data[_offset + 0];

		var result = BitConverter.ToUInt32(numBytes, 0);
		_offset += 4;
		return result;
	}

	/// <summary>
	/// Same big-endian read as readUnsignedLong32, but signed: bytes FF FF FF FE give -2.
	/// </summary>
	public int readSignedLong32()
	{
		byte[] numBytes = new byte[4];
		numBytes[0] = m_data[_offset + 3];
		numBytes[1] = m_data[_offset + 2];
		numBytes[2] = m_data[_offset + 1];
		numBytes[3] = m_data[_offset + 0];

		var result = BitConverter.ToInt32(numBytes, 0);
		_offset += 4;
		return result;
	}
	
	public void setFileName(string s)
	{
		m_fileName = s;
	}

	public byte readUnsignedByte()
	{
		return m_data[_offset++];
	}

	public byte readByte()
	{
		return m_data[_offset++];
	}

	/// <summary>
	/// Swaps the two bytes before BitConverter, so the first byte is the high byte: 01 02 gives
	/// 258.
	/// </summary>
	public  UInt16  readUnsignedShort16()
	{
		var u = BitConverter.ToUInt16(new byte[]{m_data[_offset+1], m_data[_offset]}, 0);
		_offset+=2;
		return u;
	}

	public  UInt16   readUnsignedShort16(int pos)
	{
		var u = BitConverter.ToUInt16(new byte[]{m_data[pos+1], m_data[pos]}, 0);
		_offset+=2;
		return u;
	}
	
	public short readSignedShort16()
	{
		var s = BitConverter.ToInt16(new byte[]{m_data[_offset+1], m_data[_offset]}, 0);
		_offset+=2;
		return s;
	}

	public byte[] getData()
	{
		return m_data;
	}
	/// <summary>
	/// Array.Copy throws if fewer than len bytes remain, and in that case _offset is not advanced.
	/// </summary>
	public byte[] readBytes(int len)
	{
		byte[] result = new byte[len];
		Array.Copy(m_data, _offset, result, 0, len);
		_offset += len;
		return result;
	}

	public int getCapacity()
	{
		return m_data == null ? 0 : m_data.Length;
	}
	
	/// <summary>
	/// p may equal the length, which is the position just past the last byte.
	/// </summary>
	public void setOffset(int p)
	{
		if (p < 0 || p > m_data.Length)
		{
			throw new IbexException("attempted to set _data position to invalid value");
		}
		_offset = p;
	}

	public int getOffset()
	{
		return _offset;
	}
	
	/// <summary>
	/// Replaces the buffer with n zero bytes, dropping the old contents; _offset keeps its value.
	/// </summary>
	public void setCapacity(int n)
	{
		try
		{
			m_data = new byte[n];
		}
		catch (OutOfMemoryException)
		{
			throw;
		}
	}

	public void putByte(byte b)
	{
		m_data[_offset] = b;
		_offset++;
	}

	/// <summary>
	/// The cursor is restored afterwards, so sequential reads and puts continue where they were.
	/// </summary>
	public void putByte(int pos, byte value)
	{
		int prev_pos = _offset;
		_offset = pos;
		putByte(value);
		_offset = prev_pos;
	}

	/// <summary>
	/// Only the low 16 bits are kept: 0x12345 writes 0x23 then 0x45.
	/// </summary>
	public void putUShort(int s) // Put 2 bytes of the int value into the buffer, MSB-ordered
	{
		var hi = (byte)((s >> 8) & 0xff); // Hibyte
		var lo = (byte)(s & 0xff);
		putByte(hi);
		putByte(lo);
	}

	public void putUShort(int pos, int s)
	{
		int prev_pos = _offset;
		_offset = pos;
		var hi = (byte)((s >> 8) & 0xff); // Hibyte
		var lo = (byte)(s & 0xff);
		putByte(hi);
		putByte(lo);
		_offset = prev_pos;
	}

	/// <summary>
	/// A negative value still writes its two's-complement bytes, because each shifted byte is
	/// masked: -1 writes FF FF FF FF.
	/// </summary>
	public void putULong(int s) // Put 4 bytes of the int value into the buffer, MSB-ordered
	{
		var hi = (byte)((s >> 24) & 0xff); // Hibyte
		var ms = (byte)((s >> 16) & 0xff);
		var lo = (byte)((s >> 8) & 0xff);
		var lt = (byte)(s & 0xff);
		putByte(hi);
		putByte(ms);
		putByte(lo);
		putByte(lt);
	}

	public void putULong(int pos, int value)
	{
		int prev_pos = _offset;
		_offset = pos;
		putULong(value);
		_offset = prev_pos;
	}

	/// <summary>
	/// Encoding.ASCII writes one byte per char, which is why _offset can advance by arg.Length.
	/// </summary>
	public void putString(string arg) // Not null-terminated
	{
		try
		{
			// Character encoding conversion not implemented. Always ASCII
			Encoding.ASCII.GetBytes(arg, 0, arg.Length, m_data, _offset);
			_offset += arg.Length;
		}
		catch (Exception)
		{
		}
	}

	public void putString(int pos, string arg) // Not null-terminated
	{
		int prev_pos = _offset;
		_offset = pos;
		putString(arg);
		_offset = prev_pos;
	}

	/// <summary>
	/// Writes zeros up to the next multiple of 4: at offset 5 it writes 3 bytes, and at offset 8 it
	/// writes none.
	/// </summary>
	public void pad4()
	{
		int pad = (4 - _offset % 4) % 4;
		for (int i = 0; i < pad; i++)
		{
			putByte((byte)0);
		}
	}
};
