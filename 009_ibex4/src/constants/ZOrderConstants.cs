using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This class contains constants that are used to define the physical layering 
    ///     order. Z-order goes from lowest to highest. This means that higher z-order 
    ///     render boxes are drawn on top of lower z-order render boxes.
    /// </summary>
    internal abstract class ZOrderConstants {
        /// <summary>
        ///   Provide adjustments to ensure that some rendering occurs in a specified order.
        ///   For instance, a background image should paint after a background color, and
        ///   both should be removed by the next text paint.
        /// </summary>
        public const int STEP_SIZE = 5;

        /// <summary>
        ///     Used in layering.
        /// </summary>
        public const int BACKGROUND_COLOR_ADJUSTMENT = 0;

        /// <summary>
        ///     Used in layering.
        /// </summary>
        public const int BACKGROUND_IMAGE_PRIORITY_ADJUSTMENT = 1;

	    /// <summary>
	    /// This is larger than the other adjustments but below the step size, so borders sort above
	    /// the background and text adjustments within the same step.
	    /// </summary>
	    public const int BORDER_PRIORITY_ADJUSTMENT = 4;

	    /// <summary>
	    ///     Used in layering.
	    /// </summary>
	    public const int TEXT_PRIORITY_ADJUSTMENT = 3;
    }
}
