/*
 * Binds keywords to a string property with id Ids.KEYWORDS and marks it with
 * interfaces.NotParseable. This class sets no default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// keywords
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class KeywordsProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "keywords";
    }

    public override int getId()
    {
        return Ids.KEYWORDS;
    }

    /// <summary>
    /// Returns the text from getPropertyName.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public KeywordsProperty(FRenderingContext rc) : base(rc)
    {
    }
}
