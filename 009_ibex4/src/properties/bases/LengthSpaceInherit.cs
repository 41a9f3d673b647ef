/*
 * A space property whose percentages refer to width, unless the constructor is given another
 * reference.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class LengthSpaceInherit : ibex4.properties.compound.Space
    {

        public LengthSpaceInherit(FRenderingContext rc, ePercentRefersTo ep) : base(rc,ep)
        {
        }
        public LengthSpaceInherit(FRenderingContext rc) : base(rc,ePercentRefersTo.width)
        {
        }
    }
}
