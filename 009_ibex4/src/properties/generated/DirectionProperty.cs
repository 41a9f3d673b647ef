/*
 * Declares the string property "direction", id Ids.DIRECTION, defaulting to "ltr". The static
 * getDefault and initialise share that literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class DirectionProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "direction";
    }

    public override int getId()
    {
        return Ids.DIRECTION;
    }

    /// <summary>
    /// Seeds "ltr" exactly as getDefault returns it. Changing one alone makes the initial and
    /// default values disagree.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "ltr");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "ltr";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public DirectionProperty(FRenderingContext rc) : base(rc)
    {
    }



}
