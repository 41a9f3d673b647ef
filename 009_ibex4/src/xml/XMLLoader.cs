using ibex4.collections;
using ibex4.exceptions;
using ibex4.xml;
using ibex4.xml.tags;

namespace ibex4.xml;


/// <summary>
///  Maps element names to tag classes.
/// </summary>

internal class XMLLoader
{

	/// <summary>
	/// Both maps start empty.
	/// </summary>
	protected ExtendedMap<object,object> _elements = new ExtendedMap<object,object>();
	protected ExtendedMap<object,object> _ibex_elements = new ExtendedMap<object,object>();


    public XMLLoader()
    {
    }

}
