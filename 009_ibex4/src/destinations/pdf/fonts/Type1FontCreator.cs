/*
 * Builds a Type 1 PDF font from a logical Type 1 font and its in-memory source file. It writes the
 * /Type, /Subtype, /BaseFont and /Name entries, plus a font descriptor taken from the source
 * font's metrics.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts
{
	internal class Type1FontCreator : FontCreator
	{
		public PDFFont create(LogicalType1Font logical)
		{	
			ibex4.fonts.Type1FileInMemory sourceFont	= logical.getSourceFont();
			Type1Font font									= new Type1Font(logical, sourceFont);
			font.addEntry(Names.TYPE, Names.FONT);
			font.addEntry(Names.SUBTYPE, Names.TYPE1);
			font.addEntry( Names.NAME_BASEFONT, new ibex4.destinations.pdf.primitives.Name(logical.getBaseFont()) );
			string baseFont	= font.getBaseFont();
			// WinAnsiEncoding is added only when getBaseFont returns a non-null name.
			if (baseFont != null) 
			{
				baseFont	= baseFont.ToLower();
				font.addEntry(Names.ENCODING, Names.WINANSIENCODING);
			}
			font.addEntry( Names.NAME, new ibex4.destinations.pdf.primitives.Name(logical.getUniqueName()) );
			font.setSourceFont(sourceFont);
			string name = sourceFont.getFontName();
			if (name == null) 
			{
				name = System.Convert.ToString(System.DateTime.Now.Millisecond);
			}
			ibex4.destinations.pdf.primitives.Name fontName	= new ibex4.destinations.pdf.primitives.Name(name);

			FontDescriptor descriptor		= font.getDescriptor();
			descriptor.setAscent( sourceFont.getAscender() );
			// The source descender is negated before it is stored as the descent.
			descriptor.setDescent( - sourceFont.getDescender());
			descriptor.setFontName(fontName);
			descriptor.setCapHeight( sourceFont.getCapHeight() );
			// The box spans the source minimum and maximum widths horizontally and a fixed -1000
			// to 1000 vertically.
			int[] a = new int[] 
			{
				sourceFont.getMinWidth(), -1000, sourceFont.getMaxWidth(), 1000
			};
			descriptor.setBBox(a);
			descriptor.setItalicAngle((float) sourceFont.getItalicAngle() );
		
			// No fixed-width or serif flag is set here; the italic flag follows a nonzero italic
			// angle.
			int flags = 0;
			if (!sourceFont.getIsAdobeRoman()) 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_SYMBOLIC;
			}
			else 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_ABOBEROMAN;
			}
			if (sourceFont.getItalicAngle() != 0) 
			{
				flags |= ibex4.fonts.FontDescriptorFlags.FLAGS_ITALIC;
			}
			descriptor.setFlags(flags);
			// StemV value '0' will be set always since I have no better value now for entry /StemV
			descriptor.setStemV(0);


			return font;
		}
	}
}
