/*
 * Describes length-conditional-conditionality as a string property with id
 * Ids.LENGTH_CONDITIONAL_CONDITIONALITY, initialised to "discard".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// length-conditional-conditionality
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class LengthConditionalConditionalityProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "length-conditional-conditionality";
    }

    public override int getId()
    {
        return Ids.LENGTH_CONDITIONAL_CONDITIONALITY;
    }

    /// <summary>
    /// "discard" is written here and again in getDefault, so change both together or the stored and
    /// reported defaults will differ.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "discard");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "discard";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public LengthConditionalConditionalityProperty(FRenderingContext rc) : base(rc)
    {
    }
}
