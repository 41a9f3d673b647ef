/*
 * Builds a composite PDF font from a logical composite font and its in-memory TrueType source. The
 * top-level font and its CIDFontType2 descendant both get the logical unique name as /Name. The
 * descendant takes its base font, Unicode-to-glyph map and glyph metrics from the logical
 * descendant. Its font descriptor is filled from the TrueType hhea, PCLT, head and post tables,
 * with lengths converted by convertToPDFUnits.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.fonts.truetype.tables;
using ibex4.fonts;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts
{
	internal class CompositeFontCreator : FontCreator
	{
		public PDFFont create(FRenderingContext rc, FLogicalCompositeFont logical)
		{	
			CompositeFont font	= new CompositeFont(rc, logical);
			font.addEntry( Names.NAME, new ibex4.destinations.pdf.primitives.Name(logical.getUniqueName()) );
			ibex4.fonts.TTFileInMemory ttf		= logical.getSource();
			font.setTTFFile(ttf);

			string fontname = ttf.GetNameTable().fontName;
			// When the name table has no font name, the millisecond part of the current clock (0
			// to 999) is used as text for the descriptor font name.
			if (fontname == null) 
			{
				fontname = System.Convert.ToString(System.DateTime.Now.Millisecond);
			}
			ibex4.destinations.pdf.primitives.Name fontName	= new ibex4.destinations.pdf.primitives.Name(fontname);

			LogicalCIDFontType2 descLogical		= logical.getDescendant();
			CIDFontType2 desc					= font.getDescendant();
			desc.addEntry( Names.NAME, new ibex4.destinations.pdf.primitives.Name(logical.getUniqueName()) );
			desc.setBaseFont(rc, descLogical.getBaseFont());
			desc.setUnicodeToGlyphIndex(descLogical.getUnicodeToGlyphIndex());
			desc.setGlyphMetrics(descLogical.getGlyphMetrics());
			FontDescriptor descriptor		= desc.getDescriptor();
			HorizontalHeaderTable hhTable	= ttf.getHorizontalHeaderTable();
			descriptor.setAscent( ttf.convertToPDFUnits(hhTable.ascender) );
			descriptor.setDescent( ttf.convertToPDFUnits(hhTable.descender));
			descriptor.setFontName(fontName);
            PCLTTable pcltTable = ttf.getPCLT();
			// Cap height comes from the PCLT table when the font has one; otherwise the fixed
			// value 715 is written as is, without unit conversion.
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
			// Bounding box order is xMin, yMin, xMax, yMax, all taken from the head table.
			int[] bbox = new int[] 
			{
				ttf.convertToPDFUnits(headTable.xMin), ttf.convertToPDFUnits(headTable.yMin), ttf.convertToPDFUnits(headTable.xMax), ttf.convertToPDFUnits(headTable.yMax)
			};
			descriptor.setBBox(bbox);

            PostTable postTable = ttf.getPostTable();
			descriptor.setItalicAngle( (float) postTable.italicAngle );

			// Exactly one of the symbolic or Adobe Roman flags is set. Serif is detected only
			// through PCLT, so a font without that table never gets the serif flag.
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
			// StemV value '0' will be set always since I have no better value now for entry /StemV
			descriptor.setStemV( 0 );

			return font;
		}
	}
}
