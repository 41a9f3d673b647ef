/*
 * Describes the author property as a string property marked with interfaces.NotParseable. It
 * defines no initialise override and no getDefault, only its name and Ids.AUTHOR.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// author
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class AuthorProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "author";
    }

    public override int getId()
    {
        return Ids.AUTHOR;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public AuthorProperty(FRenderingContext rc) : base(rc)
    {
    }
}
