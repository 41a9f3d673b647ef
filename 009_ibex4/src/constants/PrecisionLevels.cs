using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This class represents precision levels of property settings.
    /// </summary>
    internal class PrecisionLevels {
	    /// <summary>
	    ///     This is the property settings to use if it wasn't set by the shorthand property.
	    /// </summary>
	    public static int NOT_FROM_SHORTHAND = 0;

	    /// <summary>
	    ///     This is the shorthand property background precision level.
	    /// </summary>
	    public static int BACKGROUND = 1;

	    /// <summary>
	    ///     This is the shorthand property background-position precision level.
	    /// </summary>
	    public static int BACKGROUND_POSITION = 2;

	    /// <summary>
	    ///     This is the border precision level.
	    /// </summary>
	    public static int BORDER = 1;

	    /// <summary>
	    ///     This is the border-bottom property precision level.
	    /// </summary>
	    public static int BORDER_BOTTOM = 4;

	    /// <summary>
	    ///     This is the border-top precision level.
	    /// </summary>
	    public static int BORDER_TOP = 4;

	    /// <summary>
	    ///     This is the border-left precision level.
	    /// </summary>
	    public static int BORDER_LEFT = 4;

	    /// <summary>
	    ///     This is the border-right precision level.
	    /// </summary>
	    public static int BORDER_RIGHT = 4;

	    /// <summary>
	    ///     This is the border-style precision level.
	    /// </summary>
	    public static int BORDER_STYLE = 2;

	    /// <summary>
	    ///     This is the border-width precision level.
	    /// </summary>
	    public static int BORDER_WIDTH = 2;

	    /// <summary>
	    ///     This is the border-color precision level.
	    /// </summary>
	    public static int BORDER_COLOR = 2;

	    /// <summary>
	    ///     This is the bleed-width precision level.
	    /// </summary>
	    public static int BLEED_WIDTH = 2;

	    /// <summary>
	    ///     This is the trim-width precision level.
	    /// </summary>
	    public static int TRIM_WIDTH = 2;

	    /// <summary>
	    ///     This is the border-spacing precision level.
	    /// </summary>
	    public static int BORDER_SPACING = 1;

	    /// <summary>
	    ///     This is the font shorthand property precision level.
	    /// </summary>
	    public static int FONT = 1;

	    /// <summary>
	    ///     This is the margin shorthand property precision level.
	    /// </summary>
	    public static int MARGIN = 1;

	    /// <summary>
	    ///     This is the padding shorthand property precision level.
	    /// </summary>
	    public static int PADDING = 1;

	    /// <summary>
	    ///     This is the page-break-after property precision level.
	    /// </summary>
	    public static int PAGE_BREAK_AFTER = 1;

	    /// <summary>
	    ///     This is the page-break-before property precision level.
	    /// </summary>
	    public static int PAGE_BREAK_BEFORE = 1;

	    /// <summary>
	    ///     This is the page-break-inside property precision level.
	    /// </summary>
	    public static int PAGE_BREAK_INSIDE = 1;

	    /// <summary>
	    ///     This is the position property precision level.
	    /// </summary>
	    public static int POSITION = 1;

	    /// <summary>
	    ///     This is the size property precision level.
	    /// </summary>
	    public static int SIZE = 1;

	    /// <summary>
	    ///     This is the vertical-align property precision level.
	    /// </summary>
	    public static int VERTICAL_ALIGN = 1;

	    /// <summary>
	    ///     This is the white-space shorthand property precision level.
	    /// </summary>
	    public static int WHITE_SPACE = 1;
	}
}
