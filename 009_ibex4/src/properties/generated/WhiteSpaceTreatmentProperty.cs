/*
 * Describes the white-space-treatment property: its id from Ids, its name, and the starting
 * keyword "ignore-if-surrounding-linefeed", applied by initialise and returned by getDefault.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// white-space-treatment
/// Inherited?:   yes
/// Percentages:  N/A
/// </summary>
internal class WhiteSpaceTreatmentProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "white-space-treatment";
    }

    public override int getId()
    {
        return Ids.WHITE_SPACE_TREATMENT;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Keep this long keyword identical to the one in getDefault; a one-letter mismatch would
        // give the two paths different defaults.
        setSpecified(rc, "ignore-if-surrounding-linefeed");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "ignore-if-surrounding-linefeed";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public WhiteSpaceTreatmentProperty(FRenderingContext rc) : base(rc)
    {
    }
}
