/*
 * Declares "number-columns-repeated" under Ids.NUMBER_COLUMNS_REPEATED as a NumberProp with
 * default "1". The default is kept as text, and number handling comes from NumberProp.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class NumberColumnsRepeatedProperty : ibex4.properties.bases.NumberProp
{


    public static string getPropertyName()
    {
        return "number-columns-repeated";
    }

    public override int getId()
    {
        return Ids.NUMBER_COLUMNS_REPEATED;
    }

    /// <summary>
    /// Passes the string "1" to setSpecified, the same literal getDefault returns. Keep them
    /// identical.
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


    public NumberColumnsRepeatedProperty(FRenderingContext rc) : base(rc)
    {
    }



}
