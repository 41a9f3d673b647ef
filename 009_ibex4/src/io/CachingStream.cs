/*
 * Holds one FileStream at a time. OpenForWritingAndAssignName creates or truncates a named file
 * and remembers the name, so that after CloseOutputStream a call to OpenInputStream can reopen the
 * same file for reading.
 */
using System.IO;

namespace ibex4.io;

internal class CachingStream
{
	private Stream _impl;
	string _file_name;

	public void CloseOutputStream()
	{
		if(_impl != null)
		{
			_impl.Close();
			_impl = null;
		}
	}

	public void OpenInputStream()
	{
		_impl = new FileStream(_file_name, FileMode.Open, FileAccess.Read);
	}

	public void OpenForWritingAndAssignName(string file_name)
	{
		_file_name = file_name;
		_impl = new FileStream(_file_name, FileMode.Create, FileAccess.Write);
	}

	public void CloseAllStreams()
	{
		CloseOutputStream();
	}

	public Stream getImpl()
	{
		return _impl;
	}
}
