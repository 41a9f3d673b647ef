/*
 * String constants for the category names of a PDF resources dictionary: graphics states, fonts,
 * external objects, shadings and patterns.
 */
namespace ibex4.utils
{
    internal abstract class ResourceClass
    {
        public const string EXTGSTATE = "ExtGState";
        public const string FONT = "Font";
        public const string XOBJECT = "XObject";
        public const string SHADING = "Shading";
        public const string PATTERN = "Pattern";
    }
}
