/*
 * Declares the string property "empty-cells", id Ids.EMPTY_CELLS, defaulting to "show". getDefault
 * returns a constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class EmptyCellsProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "empty-cells";
    }

    public override int getId()
    {
        return Ids.EMPTY_CELLS;
    }

    /// <summary>
    /// Uses "show", as getDefault does. Edit both literals together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "show");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "show";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public EmptyCellsProperty(FRenderingContext rc) : base(rc)
    {
    }



}
