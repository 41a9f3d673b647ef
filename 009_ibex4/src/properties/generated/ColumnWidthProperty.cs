/*
 * Declares "column-width" under Ids.COLUMN_WIDTH as a LengthPercentage. It passes
 * ePercentRefersTo.width to the base and defines no default of its own.
 */
using ibex4.constants;
using ibex4.properties.bases;
using ibex4.renderer;

namespace ibex4.properties.generated;
internal class ColumnWidthProperty : ibex4.properties.bases.LengthPercentage
{


    public static string getPropertyName()
    {
        return "column-width";
    }

    public override int getId()
    {
        return Ids.COLUMN_WIDTH;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public ColumnWidthProperty(FRenderingContext rc) : base(rc, ePercentRefersTo.width)
    {
    }



}
