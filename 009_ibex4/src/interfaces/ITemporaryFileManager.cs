namespace ibex4.interfaces
{
	/// <summary>
	/// Supplies the names of the temporary files a render writes (such as the FO produced by an XSLT transform).
	/// </summary>
	public interface ITemporaryFileManager
	{
		/// <summary>Returns the full path of a new temporary file.</summary>
		string getFileName();
	}
}
