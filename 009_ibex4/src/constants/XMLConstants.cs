/*
 * The namespace declaration attribute prefix, colon included, that comes before a prefix name.
 */
namespace ibex4.constants {
    internal class XMLConstants
    {
	    public static string XMLNS = "xmlns:";
    }
}
