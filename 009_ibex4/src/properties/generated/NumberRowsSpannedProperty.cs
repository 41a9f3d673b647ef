/*
 * Declares "number-rows-spanned" under Ids.NUMBER_ROWS_SPANNED as a NumberProp defaulting to "1".
 * The default is given as a string, and number handling is inherited.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class NumberRowsSpannedProperty : ibex4.properties.bases.NumberProp
{


    public static string getPropertyName()
    {
        return "number-rows-spanned";
    }

    public override int getId()
    {
        return Ids.NUMBER_ROWS_SPANNED;
    }

    /// <summary>
    /// Uses "1", the same literal getDefault returns, so edit both together.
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


    public NumberRowsSpannedProperty(FRenderingContext rc) : base(rc)
    {
    }



}
