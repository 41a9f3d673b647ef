/*
 * Describes the treat-as-word-space property: its id from Ids, its name, and the starting value
 * "auto", which initialise applies and getDefault returns.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// treat-as-word-space
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class TreatAsWordSpaceProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "treat-as-word-space";
    }

    public override int getId()
    {
        return Ids.TREAT_AS_WORD_SPACE;
    }

    public override void initialise(FRenderingContext rc)
    {
        // Keep equal to getDefault's string so both give the same starting value.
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

    public TreatAsWordSpaceProperty(FRenderingContext rc) : base(rc)
    {
    }
}
