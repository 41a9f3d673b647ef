/*
 * Declares the string property "retrieve-position", id Ids.RETRIEVE_POSITION, defaulting to
 * "first-starting-within-page". getDefault returns that constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RetrievePositionProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "retrieve-position";
    }

    public override int getId()
    {
        return Ids.RETRIEVE_POSITION;
    }

    /// <summary>
    /// Seeds "first-starting-within-page", the same literal as getDefault. Keep the two identical
    /// when either is edited.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "first-starting-within-page");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "first-starting-within-page";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RetrievePositionProperty(FRenderingContext rc) : base(rc)
    {
    }



}
