/*
 * Declares the string property "border-collapse" with id Ids.BORDER_COLLAPSE and default
 * "collapse". Both initialise and the static getDefault carry that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BorderCollapseProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "border-collapse";
    }

    public override int getId()
    {
        return Ids.BORDER_COLLAPSE;
    }

    /// <summary>
    /// Seeds the context with "collapse", the same text getDefault returns. If one literal changes
    /// without the other, the initial and default values disagree.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "collapse");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "collapse";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderCollapseProperty(FRenderingContext rc) : base(rc)
    {
    }



}
