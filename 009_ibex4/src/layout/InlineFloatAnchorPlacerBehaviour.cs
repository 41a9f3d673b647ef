/*
 * Answers that a float anchor is being placed; everything else uses the defaults.
 */
namespace ibex4.layout
{
    internal class InlineFloatAnchorPlacerBehaviour : PlacerBehaviour
    {
        public override bool getPlacingAFloatAnchor()
        {
            return true;
        }
    }
}
