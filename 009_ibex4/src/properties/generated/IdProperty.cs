/*
 * Binds id to a string property with the constant Ids.ID. This class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// id
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class IdProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "id";
    }

    public override int getId()
    {
        return Ids.ID;
    }

    /// <summary>
    /// Returns "id" via getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public IdProperty(FRenderingContext rc) : base(rc)
    {
    }
}
