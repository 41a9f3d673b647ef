/*
 * Declares "page-width" under Ids.PAGE_WIDTH on HandCodedPageWidthProperty, defaulting to the
 * keyword "auto". Resolving the value is left to that base.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class PageWidthProperty : ibex4.properties.bases.HandCodedPageWidthProperty
{


    public static string getPropertyName()
    {
        return "page-width";
    }

    public override int getId()
    {
        return Ids.PAGE_WIDTH;
    }

    /// <summary>
    /// Passes the text "auto", matching getDefault. Changing only one makes the initial and
    /// reported defaults differ.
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


    public PageWidthProperty(FRenderingContext rc) : base(rc)
    {
    }



}
