/*
 * Declares the string property "starts-row", id Ids.STARTS_ROW, with default "false" kept as text.
 * It mirrors the ends-row property.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class StartsRowProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "starts-row";
    }

    public override int getId()
    {
        return Ids.STARTS_ROW;
    }

    /// <summary>
    /// Seeds the string "false", the same as getDefault. Conversion to a flag, if any, happens
    /// elsewhere.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "false");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "false";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public StartsRowProperty(FRenderingContext rc) : base(rc)
    {
    }



}
