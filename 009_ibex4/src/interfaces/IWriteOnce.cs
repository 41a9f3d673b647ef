/*
 * Records whether an object has already been written to the file.
 */
namespace ibex4.interfaces
{
	interface IWriteOnce
	{
		bool getHasBeenWrittenToFile();
		void setWrittenToFile(bool b);
	}
}
