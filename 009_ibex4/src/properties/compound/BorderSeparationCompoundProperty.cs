/*
 * Splits border-separation into a block-direction and an inline-direction component, and get(id)
 * returns either one. setSpecified sends the same text to both, so a single length sets both
 * directions.
 */
using ibex4.renderer;
using ibex4.properties.generated;
using ibex4.exceptions;
using ibex4.constants;
namespace ibex4.properties.compound
{
    abstract class BorderSeparationCompoundProperty : Property
    {
        private Property _blockDirection;
        private Property _inlineDirection;
        public BorderSeparationCompoundProperty(FRenderingContext rc) : base(rc)
        {
            _blockDirection = new BsepBlockProgressionDirectionProperty(rc);
            _inlineDirection = new BsepInlineProgressionDirectionProperty(rc);
            _type = EPropertyType.border_separation_compound;
        }
        public override Property get(int id)
        {
            switch(id)
            {
                case(ibex4.constants.Ids.INLINE_PROGRESSION_DIRECTION):
                    return _inlineDirection;
                case(ibex4.constants.Ids.BLOCK_PROGRESSION_DIRECTION):
                    return _blockDirection;
                default:
                    // Any other component id throws. The message looks up the id in Ids.names, so
                    // the id must be a valid index there.
                    throw new IbexException("No attribute is called '" + getName() + "." + ibex4.constants.Ids.names[id]);
            }
        }
        public override void setSpecified(FRenderingContext rc, string s)
        {
            _blockDirection.setSpecified(rc, s);
            _inlineDirection.setSpecified(rc, s);
        }
    }
}
