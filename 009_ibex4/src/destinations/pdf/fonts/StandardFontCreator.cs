/*
 * Builds a Type 1 font dictionary for a standard font with BaseFont and Name taken from the
 * logical font. WinAnsi encoding is added for every standard font except Zapf and Symbol.
 */
using ibex4.constants;
using ibex4.destinations.pdf.primitives;
using ibex4.fonts.generated;

namespace ibex4.destinations.pdf.fonts;

internal class StandardFontCreator : FontCreator
{
    public PDFFont create(
        LogicalStandardFont font )
    {
        PDFFont pdfFont = new StandardFont( font );
        pdfFont.addEntry( Names.TYPE, Names.FONT );
        pdfFont.addEntry( Names.SUBTYPE, Names.TYPE1 );
        pdfFont.addEntry( Names.NAME_BASEFONT, new Name( font.getBaseFont() ) );
        pdfFont.addEntry( Names.NAME, new Name( font.getUniqueName() ) );
        string bFont = pdfFont.getBaseFont();
        if ( bFont is not null )
        {
            // The comparison is made in lower case, so it matches whatever casing the base font
            // name has.
            bFont = bFont.ToLower();
            if ( !Type1FontNames.ZAPF.Equals( bFont ) && !Type1FontNames.SYMBOL.Equals( bFont ) )
            {
                pdfFont.addEntry( Names.ENCODING, Names.WINANSIENCODING );
            }
        }

        return pdfFont;
    }
}
