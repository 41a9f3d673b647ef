/*
 * Binds "initial-page-number" to Ids.INITIAL_PAGE_NUMBER on a plain Property, defaulting to the
 * keyword "auto". getDefault returns that text and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class InitialPageNumberProperty : Property
{


    public static string getPropertyName()
    {
        return "initial-page-number";
    }

    public override int getId()
    {
        return Ids.INITIAL_PAGE_NUMBER;
    }

    /// <summary>
    /// Seeds "auto", the literal getDefault returns. Keep both in step.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "auto";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public InitialPageNumberProperty(FRenderingContext rc) : base(rc)
    {
    }



}
