/*
 * Declares "column-gap" under Ids.COLUMN_GAP as a LengthPercentage defaulting to "12pt". The
 * constructor hands the base ePercentRefersTo.width as the reference for percentages.
 */
using ibex4.constants;
using ibex4.properties.bases;
using ibex4.renderer;

namespace ibex4.properties.generated;
internal class ColumnGapProperty : ibex4.properties.bases.LengthPercentage
{


    public static string getPropertyName()
    {
        return "column-gap";
    }

    public override int getId()
    {
        return Ids.COLUMN_GAP;
    }

    /// <summary>
    /// Seeds "12pt", the same text getDefault returns, so edit both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "12pt");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "12pt";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    /// <summary>
    /// The width reference is fixed here, not read from the context.
    /// </summary>
    public ColumnGapProperty(FRenderingContext rc) : base(rc, ePercentRefersTo.width)
    {
    }



}
