/*
 * Binds creator to a string property with id Ids.CREATOR and marks it with
 * interfaces.NotParseable. No initialise override is given.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// creator
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class CreatorProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "creator";
    }

    public override int getId()
    {
        return Ids.CREATOR;
    }

    /// <summary>
    /// Returns the same text as the static getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public CreatorProperty(FRenderingContext rc) : base(rc)
    {
    }
}
