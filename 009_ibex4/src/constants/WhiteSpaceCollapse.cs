/*
 * Holds only the false value of the white-space-collapse property.
 */
namespace ibex4.constants {
    internal class WhiteSpaceCollapse
    {
	    public const string FALSE = "false";
    }
}
