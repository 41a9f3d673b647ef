/*
 * Base for inline placers whose text-transform step changes only PCDATA text nodes; every other
 * inline node passes through the override unchanged.
 */
using ibex4.collections;
using ibex4.formattingobjects.inline;
namespace ibex4.layout
{
    abstract class TextTransformElementPlacer : AbstractInlinePlacer
    {
        public TextTransformElementPlacer(ibex4.layout.PlacerBehaviour beh)
            : base(beh)
        {
        }

        protected override void applyTextTransform(AreaStack stack,FInlineLevelNode inlineArea)
        {
            if (inlineArea is FPCDATA)
                ((FPCDATA)inlineArea).applyTextTransform();
        }
    }
}
