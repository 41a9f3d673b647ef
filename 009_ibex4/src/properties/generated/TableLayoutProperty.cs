/*
 * Declares the string property "table-layout", id Ids.TABLE_LAYOUT, defaulting to "auto".
 * getDefault is static and ignores its context argument.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class TableLayoutProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "table-layout";
    }

    public override int getId()
    {
        return Ids.TABLE_LAYOUT;
    }

    /// <summary>
    /// Seeds "auto", matching getDefault. Changing one alone makes the starting value and reported
    /// default disagree.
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


    public TableLayoutProperty(FRenderingContext rc) : base(rc)
    {
    }



}
