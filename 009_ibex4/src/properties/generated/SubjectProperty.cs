/*
 * Defines subject as a string property that also implements interfaces.NotParseable.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// subject
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SubjectProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "subject";
    }

    public override int getId()
    {
        return Ids.SUBJECT;
    }

    /// <summary>
    /// No initialise or getDefault is declared in this class, so the starting value is left to
    /// StringProperty.
    /// </summary>
    public override string getName()
    {
        return getPropertyName();
    }

    public SubjectProperty(FRenderingContext rc) : base(rc)
    {
    }
}
