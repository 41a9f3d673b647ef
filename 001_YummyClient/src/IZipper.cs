/*
 * Treats a zip archive as a set of entries, each of which can open a stream.
 */
namespace Yummy.Client
{
	public interface IZipEntry
	{
		Stream Open();
	}
	
  public interface IZipper
  {
    IEnumerable<IZipEntry> Entries { get; }
  }

}
