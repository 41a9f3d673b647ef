/*
 * Abstract PDF dictionary with stream that also carries a Name, stored by setName and read by
 * getName; it is null until set.
 */
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;

namespace ibex4.renderer;

internal abstract class XternalObject : PDFDictionaryWithStream
{
	private Name objName;

	public XternalObject(FPDFObjectNum number)
		: base(number)
	{
	}

	public Name getName()
	{
		return objName;
	}

	public void setName(Name n)
	{
		objName = n;
	}
}
