/*
 * Describes the character property as a string property marked with interfaces.NotParseable. It
 * defines no initialise override and no getDefault, only its name and Ids.CHARACTER.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// character
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class CharacterProperty : StringProperty, interfaces.NotParseable
{
    public static string getPropertyName()
    {
        return "character";
    }

    public override int getId()
    {
        return Ids.CHARACTER;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public CharacterProperty(FRenderingContext rc) : base(rc)
    {
    }
}
