using ibex4.collections;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// a hashtable of strings to PageMasters by name
    /// </summary>
    internal class StringToPageMasterMap : ExtendedMap<string,FAbstractPageMaster>
    {
        
    }
}
