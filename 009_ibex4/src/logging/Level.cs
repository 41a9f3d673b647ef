namespace ibex4.logging
{
    /// <summary>
    /// Higher values are more severe. A message passes when the logger level is less than or equal
    /// to it. ALWAYS, ALL and FINEST share 0 and cannot be told apart at run time.
    /// </summary>
    public enum Level
    {
		OFF = 7,
		ALWAYS = 0,
        ALL = 0,
		SEVERE = 6, // No exception should escape core. As a minimum log and return to calling code, but also try resolve the issue.
		WARNING = 5, // Minor issue with user code or action not appropriate in this situation. But the situation can be resolved in many cases.
		INFO = 4,
		CONFIG = 3, // Default configuration and parameter setting logs. Unexpected import configuration e.g. Batik cross-reference configuration used.
		FINE = 2, // Misc for profiling and functional interest.
		FINER = 1, // Even more detail for profiling and functional interest
		FINEST = 0, // Extreme detail for profiling and functional interest
		NO_LEVEL = -1, // Default value where level is not defined.
    }
}
