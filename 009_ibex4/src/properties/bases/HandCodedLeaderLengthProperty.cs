/*
 * A leader-length space whose percentages refer to width. initialise sets minimum 0pt, optimum
 * 12pt and maximum 100%.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class HandCodedLeaderLengthProperty : ibex4.properties.compound.Space
    {
        public HandCodedLeaderLengthProperty(FRenderingContext rc) : base(rc, ePercentRefersTo.width)
        {
        }
        public override void initialise(FRenderingContext rc)
        {
            getMimimum().setSpecified(rc, "0pt");
            getOptimum().setSpecified(rc, "12pt");
            getMaximum().setSpecified(rc, "100%");
        }
    }
}
