/*
 * Picks the PDF font builder that matches the logical font's runtime type: standard, composite or
 * Type 1.
 */
using ibex4.fonts;
using ibex4.fonts.generated;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts;

internal class FontObjectFactory
{
    public static PDFFont create( FRenderingContext rc, ILogicalFontRO font )
    {
        if ( font is LogicalStandardFont )
        {
            return new StandardFontCreator().create( ( LogicalStandardFont ) font );
        }
        else
        {
            if ( font is FLogicalCompositeFont )
            {
                return new CompositeFontCreator().create( rc, ( FLogicalCompositeFont ) font );
            }
            else
            {
                if ( font is LogicalType1Font )
                {
                    return new Type1FontCreator().create( ( LogicalType1Font ) font );
                }
            }
        }

        // Any other logical font type yields null.
        return null;
    }
}
