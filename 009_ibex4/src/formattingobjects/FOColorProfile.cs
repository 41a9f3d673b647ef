using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// Stub class for color profiles from fo:declarations.
    /// </summary>
    internal class FOColorProfile : ObjectWithAttributes
    {
        /// <summary>
        /// Holds only the attributes it is given; it has no behaviour of its own.
        /// </summary>
        public FOColorProfile(FRenderingContext rc) : base(rc)
        {
        }
    }
}
