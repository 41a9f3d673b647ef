/*
 * The four linefeed-treatment values; PRESERVE and TREAT_AS_SPACE equal the same-named strings in
 * TextConstants.
 */
namespace ibex4.constants {
    internal class LinefeedTreatment
    {
	    public const string PRESERVE = "preserve";
	    public const string IGNORE = "ignore";
	    public const string TREAT_AS_SPACE = "treat-as-space";
	    public const string TREAT_AS_ZERO_WIDTH_SPACE = "treat-as-zero-width-space";
    }
}
