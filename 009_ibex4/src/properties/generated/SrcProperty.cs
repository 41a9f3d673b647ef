/*
 * Defines src on UriNoneInherit, overriding only getId and getName, so its initial state comes
 * from the base class.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// src
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class SrcProperty : bases.UriNoneInherit
{
    public static string getPropertyName()
    {
        return "src";
    }

    public override int getId()
    {
        return Ids.SRC;
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public SrcProperty(FRenderingContext rc) : base(rc)
    {
    }
}
