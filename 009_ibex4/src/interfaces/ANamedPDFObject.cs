/*
 * Implemented by objects that supply a name for use in PDF output.
 */
namespace ibex4.interfaces
{
	internal interface ANamedPDFObject
	{
		string getNamedPDFObjectName();
	}
}
