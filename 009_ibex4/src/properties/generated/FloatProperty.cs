/*
 * Describes float as a string property whose initial value is "none", unlike the many "auto"
 * defaults nearby. Its id is Ids.FLOAT and its name is "float".
 */
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated;

/// <summary>
/// float
/// Inherited?:   no
/// Percentages:  N/A
/// </summary>
internal class FloatProperty : StringProperty
{
    public static string getPropertyName()
    {
        return "float";
    }

    public override int getId()
    {
        return Ids.FLOAT;
    }

    /// <summary>
    /// Sets "none" through setSpecified. Keep this in step with getDefault.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "none");
    }

    public static string getDefault(FRenderingContext rc)
    {
        return "none";
    }

    public override string getName()
    {
        return getPropertyName();
    }

    public FloatProperty(FRenderingContext rc) : base(rc)
    {
    }
}
