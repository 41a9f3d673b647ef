/*
 * Property named underline-height whose initialise specifies "100", the value a newly constructed
 * instance holds before any specified value is applied.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.special;

internal class UnderlineHeightProperty : Property
{
    public UnderlineHeightProperty(FRenderingContext rc) : base(rc)
    {
    }

    public static new string getPropertyName()
    {
        return "underline-height";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "100");
    }
}
