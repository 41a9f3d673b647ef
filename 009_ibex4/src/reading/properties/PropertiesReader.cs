using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.reading.properties;

/// <summary>
/// Used to read properties
/// <ibex:properties>
/// <ibex:custom ibex:name="viewer-preferences.HIDEWINDOWUI" ibex:value="true" />
/// </ibex:properties>
/// </summary>
internal class PropertiesReader : XMLEventReader
{
    /// <summary>
    /// Constructor
    /// </summary>
    public PropertiesReader()
    {
        // Both the properties wrapper and its custom children are mapped, because custom entries
        // appear nested inside properties.
        _eventMap.Add("properties", new PropertiesEventHandler());
        _eventMap.Add("custom", new PropertiesCustomEventHandler());
    }

    /// <summary>Return the iterator to be used by the superclass.</summary>
    /// <param name="iform">Intermediate format to be used to read its file.</param>
    /// <returns>Returns the PropertiesIterator for this object</returns>
    protected override IFIterator? getIterator(FIntermediateFormat iform)
    {
        return iform.getPropertiesIterator();
    }

    /// <summary>
    /// Reading ends once the node on top is a PropertiesNode, so the custom children pushed above
    /// it must be popped before the reader stops.
    /// </summary>
    protected override bool finished(ObjectWithAttributes? node)
    {
        return node is PropertiesNode;
    }
}
