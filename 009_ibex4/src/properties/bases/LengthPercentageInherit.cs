/*
 * A length-percentage whose percentages resolve against the dimension chosen by the constructor's
 * refers-to argument.
 */
using ibex4.renderer;
using ibex4.logical;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class LengthPercentageInherit : LengthPercentage
    {
        public LengthPercentageInherit(FRenderingContext rc) : base(rc)
        {
        }

        public LengthPercentageInherit(FRenderingContext rc, ePercentRefersTo refers) : base(rc)
        {
             setRefersTo(refers);
        }

        /// <summary>
        /// Width and inline-progression use the parent's width, and height and block-progression
        /// use the parent's height. Font size uses this property's own font size. Any other
        /// reference returns a length with only its units set.
        /// </summary>
        public override Len getPercentageOf(ObjectWithAttributes container)
        {
            switch (_percentRefersTo)
            {
                case (ePercentRefersTo.width):
                case (ePercentRefersTo.inline_progression_dimension):
                    {
                        return getPercentageOfWidthOfParent(container);
                    }
                case (ePercentRefersTo.height):
                case (ePercentRefersTo.block_progression_dimension):
                    {
                        return getPercentageOfHeightOfParent(container);
                    }
                case (ePercentRefersTo.font_size):
                    {
                        return getPercentageOfFontSizeOfThis(container);
                    }
                default:
                    return new Len { units = ibex4.constants.eUnits.MPS };
            }
        }
    }
}
