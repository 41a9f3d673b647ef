/*
 * Reads primitives through a BinaryReader over the stream a CachingStream holds, in the encodings
 * IbexBinaryWriter writes. readTransform reads the six FTransform floats in the writer's order:
 * m11, m12, m21, m22, dx, dy.
 */
using System.IO;
using ibex4.destinations.pdf;

namespace ibex4.io;

internal class IbexBinaryReader
{
	BinaryReader _impl;

	/// <summary>
	/// getImpl is read only once here, so the CachingStream must already be open for reading.
	/// </summary>
	public IbexBinaryReader(CachingStream stream)
	{
		_impl = new BinaryReader(stream.getImpl());
	}

	public long position()
	{
		return _impl.BaseStream.Position;
	}

	public string ReadString()
	{
		return _impl.ReadString();
	}

	public bool ReadBoolean()
	{
		return _impl.ReadBoolean();
	}

	public int ReadInt32()
	{
		return _impl.ReadInt32();
	}

	public float ReadSingle()
	{
		return _impl.ReadSingle();
	}

	public char ReadChar()
	{
		return _impl.ReadChar();
	}

	public void readTransform(FTransform transform)
	{
		transform.m11 = ReadSingle();
		transform.m12 = ReadSingle();
		transform.m21 = ReadSingle();
		transform.m22 = ReadSingle();
		transform.dx = ReadSingle();
		transform.dy = ReadSingle();
	}
}
