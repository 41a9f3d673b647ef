/*
 * Supplies the IPDFWriter that writes this object to PDF.
 */
namespace ibex4.interfaces
{
	internal interface IPDFWritable
	{
		IPDFWriter getWriter();
	}
}
