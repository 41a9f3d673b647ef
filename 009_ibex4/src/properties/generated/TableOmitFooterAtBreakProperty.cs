/*
 * Declares the string property "table-omit-footer-at-break", id Ids.TABLE_OMIT_FOOTER_AT_BREAK,
 * defaulting to the text "false". The static getDefault and initialise share that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class TableOmitFooterAtBreakProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "table-omit-footer-at-break";
    }

    public override int getId()
    {
        return Ids.TABLE_OMIT_FOOTER_AT_BREAK;
    }

    /// <summary>
    /// Passes the string "false", not a boolean, exactly as getDefault returns it. Keep both
    /// literals the same.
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


    public TableOmitFooterAtBreakProperty(FRenderingContext rc) : base(rc)
    {
    }



}
