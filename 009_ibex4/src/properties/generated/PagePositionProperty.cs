/*
 * Declares the string property "page-position", id Ids.PAGE_POSITION, defaulting to "any". The
 * static getDefault and initialise share that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class PagePositionProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "page-position";
    }

    public override int getId()
    {
        return Ids.PAGE_POSITION;
    }

    /// <summary>
    /// Seeds "any", the same as getDefault, so edit both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "any");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "any";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public PagePositionProperty(FRenderingContext rc) : base(rc)
    {
    }



}
