using System.IO;

namespace ibex4.intermediateformat
{
	/// <summary>
	/// Where the intermediate format of one render is held: the writer fills MemoryX, and once the
	/// document is read in, Data holds its bytes for the readers, which read it by offset.
	/// </summary>
	internal class FStorageLocation
	{
		public MemoryStream MemoryX;
		public byte[] Data;
	}
}
