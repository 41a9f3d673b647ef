/*
 * Declares "page-height" under Ids.PAGE_HEIGHT on HandCodedPageHeightProperty, defaulting to the
 * keyword "auto". Resolving the value is left to that base.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class PageHeightProperty : ibex4.properties.bases.HandCodedPageHeightProperty
{


    public static string getPropertyName()
    {
        return "page-height";
    }

    public override int getId()
    {
        return Ids.PAGE_HEIGHT;
    }

    /// <summary>
    /// Passes the text "auto", not a length, matching getDefault. Keep the two literals equal.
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


    public PageHeightProperty(FRenderingContext rc) : base(rc)
    {
    }



}
