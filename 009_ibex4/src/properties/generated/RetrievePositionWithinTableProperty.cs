/*
 * Declares the string property "retrieve-position-within-table", id
 * Ids.RETRIEVE_POSITION_WITHIN_TABLE, defaulting to "first-starting-within-table". The static
 * getDefault and initialise repeat that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RetrievePositionWithinTableProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "retrieve-position-within-table";
    }

    public override int getId()
    {
        return Ids.RETRIEVE_POSITION_WITHIN_TABLE;
    }

    /// <summary>
    /// Seeds "first-starting-within-table", matching getDefault. If only one literal changes, the
    /// starting value and the reported default disagree.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "first-starting-within-table");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "first-starting-within-table";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RetrievePositionWithinTableProperty(FRenderingContext rc) : base(rc)
    {
    }



}
