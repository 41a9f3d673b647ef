/*
 * Unit suffixes for length values: metric, inch, point, pica, pixel, em and percentage.
 */
namespace ibex4.constants {
    internal class Units {
	    public const string CM = "cm";
	    public const string PX = "px";
	    public const string IN = "in"; // inch
	    public const string MM = "mm";
	    public const string PT = "pt";
	    public const string PERCENT = "%";
	    public const string EM = "em";
	    public const string PC = "pc";
    }
}
