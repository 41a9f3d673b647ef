/*
 * String values accepted by the line-stacking-strategy property, kept as static fields.
 */
using ibex4;
using ibex4.logical;

namespace ibex4.constants {
	/// <summary>
	/// Values of the "line-stacking-strategy" property.
	/// </summary>
    class LineStackingStrategies {
	    /// <summary>
	    /// The private constructor blocks instantiation, so the fields are reached only through the
	    /// type.
	    /// </summary>
	    private LineStackingStrategies() {
	    }

	    public static readonly string FONT_HEIGHT = "font-height";
	    public static readonly string MAX_HEIGHT = "max-height";
	    public static readonly string LINE_HEIGHT = "line-height";
    }
}
