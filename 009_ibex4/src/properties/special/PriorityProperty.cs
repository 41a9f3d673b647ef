/*
 * Property named priority, typed as a number in its constructor, whose initialise specifies "0" as
 * the value a newly built instance starts with.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.special;

internal class PriorityProperty : Property
{
    public PriorityProperty(FRenderingContext rc) : base(rc)
    {
        _type = EPropertyType.number;
    }

    public static new string getPropertyName()
    {
        return "priority";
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
