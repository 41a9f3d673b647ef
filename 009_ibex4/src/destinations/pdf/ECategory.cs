/*
 * Groups PDF content-stream operators by category, from graphics state and paths to text, color,
 * images, marked content and compatibility.
 */
namespace ibex4.destinations.pdf
{
    enum ECategory {
        GeneralGraphicsState, SpecialGraphicsState, PathConstruction,
        PathPainting, ClippingPaths, TextObjects, TextState,
        TextPositioning, TextShowing, Type3Fonts, Color,
        ShadingPatterns, InlineImages, XObjects, MarkedContent,
        Compatability, ID
    };
}
