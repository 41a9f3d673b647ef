/*
 * Declares the string property "ends-row", id Ids.ENDS_ROW, with default "false" kept as text. It
 * holds no boolean value.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class EndsRowProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "ends-row";
    }

    public override int getId()
    {
        return Ids.ENDS_ROW;
    }

    /// <summary>
    /// Seeds the string "false", matching getDefault, so any conversion to a flag must happen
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


    public EndsRowProperty(FRenderingContext rc) : base(rc)
    {
    }



}
