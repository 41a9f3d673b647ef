/*
 * Binds description to a string property with id Ids.DESCRIPTION and marks it with
 * interfaces.NotParseable. This class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// description
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class DescriptionProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "description";
    }

    public override int getId()
    {
        return Ids.DESCRIPTION;
    }

    /// <summary>
    /// Returns the same text as the static getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public DescriptionProperty(FRenderingContext rc) : base(rc)
    {
    }
}
