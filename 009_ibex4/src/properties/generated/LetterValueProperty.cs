/*
 * Declares the string property "letter-value", id Ids.LETTER_VALUE, defaulting to "auto".
 * getDefault returns a constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class LetterValueProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "letter-value";
    }

    public override int getId()
    {
        return Ids.LETTER_VALUE;
    }

    /// <summary>
    /// Seeds "auto", the same literal as getDefault, so both must change together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "auto";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public LetterValueProperty(FRenderingContext rc) : base(rc)
    {
    }



}
