/*
 * Binds index-key to a string property with id Ids.INDEX_KEY. This class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// index-key
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class IndexKeyProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "index-key";
    }

    public override int getId()
    {
        return Ids.INDEX_KEY;
    }

    /// <summary>
    /// Returns the text from getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public IndexKeyProperty(FRenderingContext rc) : base(rc)
    {
    }
}
