namespace ibex4.constants {
    /// <summary>
    ///     The set of location constants.
    /// </summary>
    internal class PageConstants
    {
	    /// <summary>
	    /// Index positions in a four-value rectangle array, in the order lower-left x, lower-left
	    /// y, upper-right x, upper-right y.
	    /// </summary>
	    public const int LOWER_LEFT_X = 0;
	    public const int LOWER_LEFT_Y = 1;
	    public const int UPPER_RIGHT_X = 2;
	    public const int UPPER_RIGHT_Y = 3;
    }
}
