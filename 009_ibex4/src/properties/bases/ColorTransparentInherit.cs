/*
 * A colour property that explicitly allows transparent, the same as its base class's default.
 */
using ibex4.renderer;
namespace ibex4.properties.bases
{
    abstract class ColorTransparentInherit : ColorInherit
    {
        public ColorTransparentInherit(FRenderingContext rc) : base(rc)
        {
        }
        protected override bool getAllowTransparent()
        {
            return true;
        }
    }
}
