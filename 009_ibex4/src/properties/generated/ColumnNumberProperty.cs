/*
 * Declares "column-number" under Ids.COLUMN_NUMBER as a NumberProp. It has no initialise or
 * getDefault, so any starting value is left to NumberProp.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ColumnNumberProperty : ibex4.properties.bases.NumberProp
{


    public static string getPropertyName()
    {
        return "column-number";
    }

    public override int getId()
    {
        return Ids.COLUMN_NUMBER;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public ColumnNumberProperty(FRenderingContext rc) : base(rc)
    {
    }



}
