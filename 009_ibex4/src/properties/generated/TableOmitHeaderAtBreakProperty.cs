/*
 * Declares the string property "table-omit-header-at-break", id Ids.TABLE_OMIT_HEADER_AT_BREAK,
 * defaulting to the text "false". It mirrors the footer property.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class TableOmitHeaderAtBreakProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "table-omit-header-at-break";
    }

    public override int getId()
    {
        return Ids.TABLE_OMIT_HEADER_AT_BREAK;
    }

    /// <summary>
    /// Seeds the string "false", matching getDefault. Edit both together, or the initial and
    /// default values diverge.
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


    public TableOmitHeaderAtBreakProperty(FRenderingContext rc) : base(rc)
    {
    }



}
