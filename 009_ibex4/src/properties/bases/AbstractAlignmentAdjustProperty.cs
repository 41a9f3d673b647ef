/*
 * Resolves percentages of an alignment-adjust string property: character objects use the font size
 * as the base, and every other object uses its own height.
 */
using ibex4.renderer;
using ibex4.logical;
using ibex4.formattingobjects.inline;
namespace ibex4.properties.bases
{
    abstract class AbstractAlignmentAdjustProperty : StringProperty
    {
        public AbstractAlignmentAdjustProperty(FRenderingContext rc) : base(rc)
        {
        }
        public override Len getPercentageOf(ObjectWithAttributes container)
        {
            if (container is FOCharacter)
            {
                return getPercentageOfFontSizeOfThis(container);
            }
            return getPercentageOfHeightOfThis(container);
        }
    }
}
