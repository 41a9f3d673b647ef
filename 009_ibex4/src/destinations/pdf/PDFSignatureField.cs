/*
 * Builds the dictionary of a printable signature widget annotation with a fixed field name, a
 * fixed rectangle and a default appearance that uses the given font.
 */
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.destinations.pdf.primitives;
using ibex4.logical;

namespace ibex4.destinations.pdf;

class PDFSignatureField : PDFDictionary
{
    public new const string UNIQUE_NAME = "sig-field-name";

    public PDFSignatureField(FRenderingContext rc, ILogicalFontRO defaultFont)
    {

        addEntry(Names.F, new PrimitiveInteger((int)PDFZoneWidget.FWidgetAnnotationFlagEnum.PrintFlag));
        addEntry(Names.TYPE, Names.ANNOT);
        addEntry(Names.FT, Names.SIG);
        addEntry(Names.SUBTYPE, Names.WIDGET);
        addEntry(Names.T, new PrimitiveString(this, PDFSignatureField.UNIQUE_NAME));
        string defaultFontName = defaultFont.getUniqueName();
        // A size of 0 in Tf requests auto-sizing, and 0 g sets a black fill; a font named F1 gives
        // /F1 0 Tf 0 g.
        addEntry(Names.DA, new PrimitiveString(this, "/" + defaultFontName + " 0 Tf 0 g"));
        addEntry(Names.MK, new FPrimitiveDictionary());

        float[] rectangle = new float[] { 175.15521f, 682.51935f, 290.68314f, 708.6063f };
        addEntry(Names.RECT, new PrimitiveArrayOfFloats(rectangle));
    }
}
