/*
 * Declares the string property "force-page-count", id Ids.FORCE_PAGE_COUNT, defaulting to "auto".
 * getDefault returns that constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ForcePageCountProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "force-page-count";
    }

    public override int getId()
    {
        return Ids.FORCE_PAGE_COUNT;
    }

    /// <summary>
    /// Seeds "auto", matching getDefault. Both literals must change together.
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


    public ForcePageCountProperty(FRenderingContext rc) : base(rc)
    {
    }



}
