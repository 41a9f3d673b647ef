/*
 * Declares "column-count" under Ids.COLUMN_COUNT as a NumberInherit with default "1". Number
 * handling comes from that base. The default is stored as text.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ColumnCountProperty : ibex4.properties.bases.NumberInherit
{


    public static string getPropertyName()
    {
        return "column-count";
    }

    public override int getId()
    {
        return Ids.COLUMN_COUNT;
    }

    /// <summary>
    /// Passes the string "1", not a number, matching getDefault exactly. Any conversion is left to
    /// the base.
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


    public ColumnCountProperty(FRenderingContext rc) : base(rc)
    {
    }



}
