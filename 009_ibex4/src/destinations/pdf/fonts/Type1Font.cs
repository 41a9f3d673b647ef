using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.fonts
{
	/// <summary>
	/// A Type 1 font from a PFB/PFM pair: widths from the PFM file, the PFB program embedded
	/// whole (Type 1 fonts are not subset) through its font descriptor.
	/// </summary>
	internal class Type1Font : Type1FontBase
	{
		private Type1FileInMemory _source;
		private FontDescriptor _descriptor = new FontDescriptor();
		private LogicalType1Font _logical;

		public Type1Font(LogicalType1Font logical, Type1FileInMemory source)
			: base(logical)
		{
			_logical = logical;
			_source = source;
		}

		public void setSourceFont(Type1FileInMemory source)
		{
			_source = source;
		}

		public FontDescriptor getDescriptor()
		{
			return _descriptor;
		}

		public override string getBaseFont()
		{
			return _logical.getBaseFont();
		}

		/// <summary>
		/// Embeds the whole font program.
		/// </summary>
		public void nosubset()
		{
			EmbeddedType1FontFile file = new EmbeddedType1FontFile();
			file.nosubset(_source);
			_descriptor.setFontFile(file);
		}

		/// <summary>
		/// Widths run from FirstChar to LastChar; the descriptor's number is taken first because
		/// the font refers to it.
		/// </summary>
		public override ExtendedList<object> render(FRenderingContext rc)
		{
			ExtendedList<object> objectList = new ExtendedList<object>();
			setNumberIfZero(rc.getObjectNumberer());
			_descriptor.setNumberIfZero(rc.getObjectNumberer());

			addEntry(Names.FIRSTCHAR, new PrimitiveInteger(_source.getFirstChar()));
			addEntry(Names.LASTCHAR, new PrimitiveInteger(_source.getLastChar()));
			PrimitiveArrayExpandable widths = new PrimitiveArrayExpandable();
			int[] w = _source.getWidths();
			for (int i = 0; w != null && i < w.Length; i++)
			{
				widths.add(new PrimitiveInteger(w[i]));
			}
			addEntry(Names.WIDTHS, widths);
			addEntry(Names.FONTDESCRIPTOR, new IndirectReference(_descriptor));

			objectList.Add(new RenderedObject(rc, this));
			ListHelper.addAll(objectList, _descriptor.render(rc));
			return objectList;
		}
	}
}
