using ibex4.renderer;
using ibex4.logical;
namespace ibex4.properties.bases
{
    /// <summary>
    /// A margin length that accepts auto, with percentages always taken from the content width of
    /// the containing block, whatever refers-to the constructor receives.
    /// </summary>
    abstract class MarginWidthInherit : LengthPercentageAutoInherit
    {
        public MarginWidthInherit(FRenderingContext rc) : base(rc)
        {
        }
        public MarginWidthInherit(FRenderingContext rc, ibex4.constants.ePercentRefersTo refers) : base(rc,refers)
        {
        }
        public override Len getPercentageOf(ObjectWithAttributes container)
        {
            return getPercentageContentWidthOfContainingBlock(container);
        }
    }
}
