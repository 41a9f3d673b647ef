/*
 * Declares "distance" under Ids.DISTANCE on HandCodedExtentProperty, with default "0.0pt". The
 * value logic is in that base, and only the name, id and default are set here.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class DistanceProperty : ibex4.properties.bases.HandCodedExtentProperty
{


    public static string getPropertyName()
    {
        return "distance";
    }

    public override int getId()
    {
        return Ids.DISTANCE;
    }

    /// <summary>
    /// Passes "0.0pt", the same literal as getDefault. ExtentProperty uses this literal too, so
    /// keep them in step if a shared default is wanted.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0.0pt");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "0.0pt";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public DistanceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
