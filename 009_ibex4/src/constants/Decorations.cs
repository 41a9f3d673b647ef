using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This class contains constants that are used to describe values used by 
    ///     'text-decoration' style properties or subsystem states.
    /// </summary>
    internal abstract class Decorations {
	    /// <summary>
	    /// Each decoration has a matching "no-" value, which turns off that decoration.
	    /// </summary>
	    public const string NO_OVERLINE = "no-overline";
		
	    public const string OVERLINE = "overline";
		
	    public const string NO_UNDERLINE = "no-underline";
		
	    public const string UNDERLINE = "underline";
		
	    public const string NO_LINE_THROUGH = "no-line-through";
		
	    public const string LINE_THROUGH = "line-through";
    }
}
