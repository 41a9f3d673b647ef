/*
 * Declares the string property "retrieve-boundary", id Ids.RETRIEVE_BOUNDARY, defaulting to
 * "page-sequence". getDefault returns that constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RetrieveBoundaryProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "retrieve-boundary";
    }

    public override int getId()
    {
        return Ids.RETRIEVE_BOUNDARY;
    }

    /// <summary>
    /// Seeds "page-sequence", matching getDefault. Edit both literals together, or the starting
    /// value and reported default diverge.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "page-sequence");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "page-sequence";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RetrieveBoundaryProperty(FRenderingContext rc) : base(rc)
    {
    }



}
