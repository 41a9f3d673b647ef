/*
 * The five white-space-treatment values; all but IGNORE also appear, with equal strings, in
 * TextConstants.
 */
namespace ibex4.constants {
    internal class WhiteSpaceTreatment
    {
	    public const string PRESERVE = "preserve";
	    public const string IGNORE = "ignore";
	    public const string IGNORE_IF_BEFORE_LINEFEED = "ignore-if-before-linefeed";
	    public const string IGNORE_IF_AFTER_LINEFEED = "ignore-if-after-linefeed";
	    public const string IGNORE_IF_SURROUNDING_LINEFEED = "ignore-if-surrounding-linefeed";
    }
}
