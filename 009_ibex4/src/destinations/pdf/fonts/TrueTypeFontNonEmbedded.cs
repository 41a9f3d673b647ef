using ibex4.destinations.pdf.primitives;
using ibex4.fonts;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf.fonts
{
	/// <summary>
	/// A simple TrueType font named by BaseFont and not embedded: the viewer supplies the font,
	/// the dictionary carries its descriptor.
	/// </summary>
	internal class TrueTypeFontNonEmbedded : TrueTypeFont
	{
		private TTFileInMemory _source;
		private GlyphMetric[] _metrics;

		public TrueTypeFontNonEmbedded(FRenderingContext rc, FLogicalCompositeFont logical)
			: base(logical)
		{
		}

		public void setTTFFile(TTFileInMemory file)
		{
			_source = file;
		}

		public void setGlyphMetrics(GlyphMetric[] metrics)
		{
			_metrics = metrics;
		}

		public override ExtendedList<object> render(FRenderingContext rc)
		{
			ExtendedList<object> objectList = new ExtendedList<object>();
			setNumberIfZero(rc.getObjectNumberer());
			getDescriptor().setNumberIfZero(rc.getObjectNumberer());
			addEntry(Names.FONTDESCRIPTOR, new IndirectReference(getDescriptor()));
			objectList.Add(new RenderedObject(rc, this));
			ListHelper.addAll(objectList, getDescriptor().render(rc));
			return objectList;
		}
	}
}
