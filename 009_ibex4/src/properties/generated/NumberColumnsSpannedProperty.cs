/*
 * Declares "number-columns-spanned" under Ids.NUMBER_COLUMNS_SPANNED as a NumberProp with default
 * "1". The default is stored as text, and the base handles the number.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class NumberColumnsSpannedProperty : ibex4.properties.bases.NumberProp
{


    public static string getPropertyName()
    {
        return "number-columns-spanned";
    }

    public override int getId()
    {
        return Ids.NUMBER_COLUMNS_SPANNED;
    }

    /// <summary>
    /// Seeds "1", matching getDefault. Changing one alone makes the initial and reported defaults
    /// disagree.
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


    public NumberColumnsSpannedProperty(FRenderingContext rc) : base(rc)
    {
    }



}
