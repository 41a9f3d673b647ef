/*
 * Binds index-class to a string property with id Ids.INDEX_CLASS. This class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// index-class
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class IndexClassProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "index-class";
    }

    public override int getId()
    {
        return Ids.INDEX_CLASS;
    }

    /// <summary>
    /// Returns the text from getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public IndexClassProperty(FRenderingContext rc) : base(rc)
    {
    }
}
