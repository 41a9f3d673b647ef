/*
 * Declares the string property "format", id Ids.FORMAT, with default "1". It is held as a string
 * property, not a number.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class FormatProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "format";
    }

    public override int getId()
    {
        return Ids.FORMAT;
    }

    /// <summary>
    /// Seeds the text "1", the same as getDefault, so keep the two literals equal.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "1");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "1";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public FormatProperty(FRenderingContext rc) : base(rc)
    {
    }



}
