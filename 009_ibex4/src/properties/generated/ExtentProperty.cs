/*
 * Declares "extent" under Ids.EXTENT on HandCodedExtentProperty, with default "0.0pt". It shares
 * its base and default with DistanceProperty, and its value logic comes from the base.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class ExtentProperty : ibex4.properties.bases.HandCodedExtentProperty
{


    public static string getPropertyName()
    {
        return "extent";
    }

    public override int getId()
    {
        return Ids.EXTENT;
    }

    /// <summary>
    /// Passes "0.0pt", the same as getDefault. Changing only one makes the starting and reported
    /// defaults differ.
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


    public ExtentProperty(FRenderingContext rc) : base(rc)
    {
    }



}
