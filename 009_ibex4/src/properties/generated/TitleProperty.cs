/*
 * Describes the title property: its id and its name; the class is also marked
 * interfaces.NotParseable.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// title
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class TitleProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "title";
    }

    public override int getId()
    {
        return Ids.TITLE;
    }

    /// <summary>
    /// It overrides no initialise and has no getDefault, so it sets no starting value of its own.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public TitleProperty(FRenderingContext rc) : base(rc)
    {
    }
}
