/*
 * Builds a simple, non-embedded TrueType PDF font from a logical composite font's TrueType source.
 * Unlike the composite build, the logical descendant's glyph metrics go onto the font itself, and
 * its /BaseFont is the name-table font name. The font descriptor is filled from the hhea, PCLT,
 * head and post tables in the same way, with lengths converted by convertToPDFUnits.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.fonts.truetype.tables;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts
{
	internal class TrueTypeNonEmbeddedFontCreator : FontCreator
	{
		public PDFFont create(FRenderingContext rc, FLogicalCompositeFont logical)
		{	
			TrueTypeFontNonEmbedded font	= new TrueTypeFontNonEmbedded(rc, logical);
			font.addEntry( Names.NAME, new ibex4.destinations.pdf.primitives.Name(logical.getUniqueName()) );
			ibex4.fonts.TTFileInMemory ttf	= logical.getSource();
			font.setTTFFile(ttf);
			LogicalCIDFontType2 descLogical		= logical.getDescendant();
			font.setGlyphMetrics(descLogical.getGlyphMetrics());
			string fontname	= ttf.GetNameTable().fontName;
			// A missing name-table font name is replaced by the current millisecond (0 to 999) as
			// text, and that text is used for both /BaseFont and the descriptor.
			if (fontname == null) 
			{
				fontname = System.Convert.ToString(System.DateTime.Now.Millisecond);
			}
			font.setBaseFont(rc, fontname);
			ibex4.destinations.pdf.primitives.Name fontName = new ibex4.destinations.pdf.primitives.Name(fontname);

			FontDescriptor descriptor = font.getDescriptor();
			HorizontalHeaderTable hhTable = ttf.getHorizontalHeaderTable();
			descriptor.setAscent( ttf.convertToPDFUnits(hhTable.ascender) );
			descriptor.setDescent( ttf.convertToPDFUnits(hhTable.descender));
			descriptor.setFontName(fontName);
            PCLTTable pcltTable = ttf.getPCLT();
            // Without a PCLT table, cap height is the fixed value 715 and the serif flag is never
            // set.
            if (pcltTable != null) 
			{
				descriptor.setCapHeight( ttf.convertToPDFUnits(pcltTable.capHeight) );
			}
			else 
			{
                int h = 715;
				descriptor.setCapHeight( h );
			}	
            HeadTable headTable = ttf.getHeadTable();
			int[] bbox = new int[] 
			{
				ttf.convertToPDFUnits(headTable.xMin), ttf.convertToPDFUnits(headTable.yMin), ttf.convertToPDFUnits(headTable.xMax), ttf.convertToPDFUnits(headTable.yMax)
			};
			descriptor.setBBox(bbox);
            PostTable postTable = ttf.getPostTable();
			descriptor.setItalicAngle( (float) postTable.italicAngle );
			// The flags combine exactly one of symbolic or Adobe Roman with fixed width taken from
			// post, and italic when the italic angle is nonzero.
			int flags = 0;
			if (!ttf.getIsAdobeRoman()) 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_SYMBOLIC;
			}
			else 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_ABOBEROMAN;
			}
			if (postTable.isFixedPitch()) 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_FIXEDWIDTH;
			}
			if (postTable.italicAngle != 0) 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_ITALIC;
			}
            if (pcltTable != null && pcltTable.hasSerifs()) 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_SERIF;
			}
			descriptor.setFlags(flags);

			// StemV is always written as 0.
			descriptor.setStemV( 0 );

			return font;
		}
	}
}
