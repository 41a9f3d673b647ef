using ibex4.destinations.pdf.writers;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects;

/// <summary>
/// Supports the range facility and is a block zero length class
/// </summary>
internal class FOIndexRangeBegin_BlockLevel : FOBlock, IPDFWritable
{
    public FOIndexRangeBegin_BlockLevel(FRenderingContext rc) : base(rc)
    {
    }

    public override IPDFWriter getWriter()
    {
        //the document structure writer element is a void element inside the contents stream
        //there is no begin and end tag for 'interior elements'
        //the elements which are 'interior pdf writer' elements are written by the page writer
        return new IndexRangeBeginWriter();
    }

    public override FOBlock createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOIndexRangeBegin_BlockLevel(rc);
    }

}

/// <summary>
/// The inline-level form of the range-begin marker; it takes no width and no character data.
/// </summary>
internal class FOIndexRangeBegin_InlineLevel : PCDATA_ZeroWidthElement
{
    //not convinced having anything here as the elements of different types are hard coded in the 
    //line iterator and page iterator

    public FOIndexRangeBegin_InlineLevel(FRenderingContext rc) : base(rc)
    {

    }


    public override bool getCanContainCharacterData()
    {
        return false;
    }

    public override bool empty()
    {
        // Reports non-empty so the marker is kept even though it holds no content.
        return false;
    }

    public override bool getIsWhitespace()
    {
        // Not whitespace, so whitespace handling does not strip the marker.
        return false;
    }

    public override IPDFWriter getWriter()
    {
        //the document structure writer element is a void element inside the contents stream
        //there is no begin and end tag for 'interior elements'
        //the elements which are 'interior pdf writer' elements are written by the page writer
        return new IndexRangeBeginWriter();
    }
}


/// FOIndexRangeEnd_BlockLevel ///////////////////////////////////////////////////////////////////////////////////////////
internal class FOIndexRangeEnd_BlockLevel : FOBlock, IPDFWritable
{
    public FOIndexRangeEnd_BlockLevel(FRenderingContext rc) : base(rc)
    {
    }
        

    public override IPDFWriter getWriter()
    {
        //the document structure writer element is a void element inside the contents stream
        //there is no begin and end tag for 'interior elements'
        //the elements which are 'interior pdf writer' elements are written by the page writer
        return new IndexRangeEndWriter();
    }

    public override FOBlock createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOIndexRangeEnd_BlockLevel(rc);
    }
}

/// <summary>
/// Inline end marker; unlike the begin marker it does not override the writer.
/// </summary>
internal class FOIndexRangeEnd_InlineLevel : PCDATA_ZeroWidthElement
{
    //not convinced having anything here as the elements of different types are hard coded in the 
    //line iterator and page iterator
    public FOIndexRangeEnd_InlineLevel(FRenderingContext rc) : base(rc)
    {

    }


    public override bool getCanContainCharacterData()
    {
        return false;
    }

    public override bool empty()
    {
        return false;
    }

    public override bool getIsWhitespace()
    {
        return false;
    }
}
