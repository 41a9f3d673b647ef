/*
 * A font written to PDF: its names, an assigned object number, and a render step that returns
 * objects.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.interfaces
{
	internal interface IPhysicalFont
	{
		string getUniqueName();
		void setNumber(FPDFObjectNum n);
		FPDFObjectNum getNumber();
		ExtendedList<object> render(FRenderingContext rc);
		string getBaseFont();
	}
}
