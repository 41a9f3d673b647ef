/*
 * A range property for block-progression dimensions, built with the flag that gives its minimum,
 * optimum and maximum the ancestor-based auto rules.
 */
using ibex4.renderer;
using ibex4.properties.generated;
using ibex4.constants;
namespace ibex4.properties.compound
{
    abstract class BlockProgressionBase : LengthPercentageRangeAutoInherit
    {
        public BlockProgressionBase(FRenderingContext rc, ePercentRefersTo percent_refers_to) : base(rc, percent_refers_to,true)
        {
        }
    }
}
