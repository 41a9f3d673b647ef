/*
 * Property named hyperlinknumber whose initialise specifies "0"; NewFactory calls initialise right
 * after construction, so a fresh instance starts at "0".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.special;

internal class HyperlinknumberProperty : Property
{
    public HyperlinknumberProperty(FRenderingContext rc) : base(rc)
    {
    }

    public static new string getPropertyName()
    {
        return "hyperlinknumber";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0");
    }
}
