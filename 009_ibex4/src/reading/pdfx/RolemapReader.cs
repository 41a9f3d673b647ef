using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.reading.pdfx;

/// <summary>
/// Reader for role mapping
/// <fo:rolemap>
/// <fo:rolemap-entry role="Div" map-to="LBody"/>
/// </fo:rolemap>
/// </summary>
internal class RolemapReader : XMLEventReader
{
    /// <summary>
    /// Constructor
    /// </summary>
    public RolemapReader()
    {
        // The rolemap container and its entries are both mapped; entries register mappings
        // directly on the rendering context.
        _eventMap.Add("rolemap", new RolemapEventHandler());
        _eventMap.Add("rolemap-entry", new RolemapEntryEventHandler());
    }

    /// <summary>Return the iterator to be used by the superclass.</summary>
    /// <param name="iform">Intermediate format to be used to read its file.</param>
    /// <returns>Returns the iterator</returns>
    protected override IFIterator getIterator(FIntermediateFormat iform)
    {
        return iform.getRolemapIterator();
    }

    /// <summary>
    /// Stops when the rolemap container node is on top, which requires the entry nodes above it to
    /// be popped.
    /// </summary>
    protected override bool finished(ObjectWithAttributes? node)
    {
        return node is RoleMapReaderNode;
    }
}
