/*
 * Describes inline-progression-dimension as a compound length, percentage, range or auto property
 * that starts at "auto". The constructor passes ePercentRefersTo.width to the compound base, so
 * percentages are resolved against width.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// inline-progression-dimension
/// Inherited?:   no
/// Percentages:  see prose
/// </summary>
internal class InlineProgressionDimensionProperty : compound.LengthPercentageRangeAutoInherit
{
    public static string getPropertyName()
    {
        return "inline-progression-dimension";
    }

    public override int getId()
    {
        return Ids.INLINE_PROGRESSION_DIMENSION;
    }

    /// <summary>
    /// Passes "auto" to setSpecified as a single string. getDefault returns the same text, so the
    /// two must stay equal.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "auto";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public InlineProgressionDimensionProperty(FRenderingContext rc) : base(rc, ibex4.constants.ePercentRefersTo.width)
    {
    }
}
