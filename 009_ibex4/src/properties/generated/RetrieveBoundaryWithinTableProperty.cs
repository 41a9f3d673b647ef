/*
 * Declares the string property "retrieve-boundary-within-table", id
 * Ids.RETRIEVE_BOUNDARY_WITHIN_TABLE, defaulting to "table". The static getDefault and initialise
 * share that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RetrieveBoundaryWithinTableProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "retrieve-boundary-within-table";
    }

    public override int getId()
    {
        return Ids.RETRIEVE_BOUNDARY_WITHIN_TABLE;
    }

    /// <summary>
    /// Passes "table", the same as getDefault. Changing one without the other makes the initial and
    /// default values differ.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "table");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "table";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RetrieveBoundaryWithinTableProperty(FRenderingContext rc) : base(rc)
    {
    }



}
