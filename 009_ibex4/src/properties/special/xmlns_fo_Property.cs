/*
 * Property named xmlns:fo; it overrides no initialise and keeps the base Property behaviour for
 * its default.
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.special;

internal class xmlns_fo_Property : Property
{
    public xmlns_fo_Property(FRenderingContext rc) : base(rc) { }

    public static new string getPropertyName()
    {
        return "xmlns:fo";
    }

    public override string getName()
    {
        return getPropertyName();
    }
}
