/*
 * Writes ints, longs, floats, booleans and length-prefixed strings through a BinaryWriter over the
 * stream a CachingStream holds. writeTransform stores an FTransform as six floats in the order
 * that IbexBinaryReader.readTransform reads them back.
 */
using System.IO;
using ibex4.destinations.pdf;

namespace ibex4.io;

internal class IbexBinaryWriter
{
	private BinaryWriter _impl;

	/// <summary>
	/// The stream is captured now, so OpenForWritingAndAssignName must run first.
	/// </summary>
	public IbexBinaryWriter(CachingStream stream)
	{
		_impl = new BinaryWriter(stream.getImpl());
	}

	public void WriteInt32(int value)
	{
		_impl.Write(value);
	}

	public void WriteString(string value)
	{
		_impl.Write(value);
	}

	public long position()
	{
		return _impl.BaseStream.Position;
	}

	public void WriteBool(bool value)
	{
		_impl.Write(value);
	}

	public void WriteSingle(float value)
	{
		_impl.Write(value);
	}

	public void WriteLong(long value)
	{
		_impl.Write(value);
	}

	public void writeTransform(FTransform transform)
	{
		WriteSingle(transform.m11);
		WriteSingle(transform.m12);
		WriteSingle(transform.m21);
		WriteSingle(transform.m22);
		WriteSingle(transform.dx);
		WriteSingle(transform.dy);
	}
}
