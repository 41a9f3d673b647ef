/*
 * Defines ref-index-key as a plain string property. It overrides only getId and getName, leaving
 * its initial state to StringProperty.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// ref-index-key
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class RefIndexKeyProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "ref-index-key";
    }

    public override int getId()
    {
        return Ids.REF_INDEX_KEY;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public RefIndexKeyProperty(FRenderingContext rc) : base(rc)
    {
    }
}
