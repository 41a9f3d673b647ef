using ibex4.intermediateformat;

namespace ibex4.reading.root;

/// <summary>
/// Used to read root element
/// <ibex:root>
///   <ibex:properties>
///     <ibex:custom ibex:name="..." ibex:value="..." />
///   </ibex:properties>
/// </ibex:root>
/// </summary>
internal class RootReader : XMLEventReader
{
    /// <summary>
    /// Constructor
    /// </summary>
    public RootReader()
    {
        // Only the root element is mapped, so any other element met by this reader has no handler
        // here.
        _eventMap.Add("root", new RootEventHandler());
    }

    /// <summary>Return the iterator to be used by the superclass.</summary>
    /// <param name="iform">Intermediate format to be used to read its file.</param>
    /// <returns>Returns the PropertiesIterator for this object</returns>
    protected override IFIterator getIterator(FIntermediateFormat iform)
    {
        // The root iterator decides which part of the intermediate format this reader walks.
        return iform.getRootIterator();
    }
}
