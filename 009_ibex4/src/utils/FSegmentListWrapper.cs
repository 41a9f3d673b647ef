using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.formattingobjects;
using ibex4.destinations.pdf.writers;

namespace ibex4.utils;

/// <summary>
/// Groups graphic segments so they are written as one object through SegmentListHolderWriter.
/// </summary>
class FSegmentListWrapper : ObjectWithAttributes, IPDFWritable
{
    public ExtendedList<ObjectWithAttributes> Segments = new ExtendedList<ObjectWithAttributes>();

    /**
	* constructor
	* @param rc a FRenderingContext
	*/
    public FSegmentListWrapper(FRenderingContext rc) : base(rc)
	{
	}

	public void Add(GraphicObjectWithAttributes segment)
	{
		// Null segments are skipped, so the list never contains null.
		if (segment != null)
		{
			Segments.push_back(segment);
		}
    }
    /**
	* standard method to get the component that renders to PDF
	* @return IPDFWriter
	*/
    public IPDFWriter getWriter()
    {
        return new SegmentListHolderWriter();
    }

}
