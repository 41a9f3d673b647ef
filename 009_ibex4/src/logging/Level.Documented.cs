namespace ibex4.logging
{
    /// <summary>
    /// Message importance levels
    /// </summary>
    public enum Level {
        /// <summary>
        /// No log level set.
        /// </summary>
        NO_LEVEL = -1,

        /// <summary>
        /// Final log level that should always be logged and can never be filtered.
        /// </summary>
        ALWAYS = -2,

        /// <summary>
        /// Verbose and will help you find a pesky bug, but potentially cause lots of
        /// writes to disk if you are outputting to a file.
        /// </summary>
        FINEST = 0,

        /// <summary>
        /// FINER lies between FINEST and FINE in verbosity.
        /// </summary>
        FINER = 1,

        /// <summary>
        /// Rough units of processing that are doing something important, e.g. a small subset of calls to a method.
        /// </summary>
        FINE = 2,

        /// <summary>
        /// Configuration status, e.g. document rendering session started and configured.
        /// </summary>
        CONFIG = 3,

        /// <summary>
        /// Values rise with importance from FINEST 0 to SEVERE 6; NO_LEVEL and ALWAYS are negative,
        /// so a numeric threshold test needs them handled separately.
        /// </summary>
        INFO = 4,

        WARNING = 5,

        /// <summary>
        /// SEVERE is the highest filterable level.
        /// </summary>
        SEVERE = 6
    }
}
