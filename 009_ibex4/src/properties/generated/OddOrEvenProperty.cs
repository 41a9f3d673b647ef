/*
 * Declares the string property "odd-or-even", id Ids.ODD_OR_EVEN, defaulting to "any". getDefault
 * returns that constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class OddOrEvenProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "odd-or-even";
    }

    public override int getId()
    {
        return Ids.ODD_OR_EVEN;
    }

    /// <summary>
    /// Seeds "any", matching getDefault. Both must change together.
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


    public OddOrEvenProperty(FRenderingContext rc) : base(rc)
    {
    }



}
