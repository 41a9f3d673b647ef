/*
 * Defines region-name-reference as a string property that declares no initialise or getDefault, so
 * its starting value is left to StringProperty.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// region-name-reference
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class RegionNameReferenceProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "region-name-reference";
    }

    public override int getId()
    {
        return Ids.REGION_NAME_REFERENCE;
    }

    /// <summary>
    /// Returns the static name, so instance and static lookups both give "region-name-reference".
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public RegionNameReferenceProperty(FRenderingContext rc) : base(rc)
    {
    }
}
