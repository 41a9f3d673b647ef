/*
 * Binds the color-profile-name property to a string property with id Ids.COLOR_PROFILE_NAME. There
 * is no initialise override here, so any starting value comes from StringProperty.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// color-profile-name
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class ColorProfileNameProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "color-profile-name";
    }

    public override int getId()
    {
        return Ids.COLOR_PROFILE_NAME;
    }

    /// <summary>
    /// Returns the text of the static getPropertyName, so the instance name and the type name
    /// agree.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public ColorProfileNameProperty(FRenderingContext rc) : base(rc)
    {
    }
}
