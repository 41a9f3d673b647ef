/*
 * Defines ref-id as a string property with no initialise or getDefault override, so it starts with
 * whatever state StringProperty gives it.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// ref-id
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class RefIdProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "ref-id";
    }

    public override int getId()
    {
        return Ids.REF_ID;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public RefIdProperty(FRenderingContext rc) : base(rc)
    {
    }
}
