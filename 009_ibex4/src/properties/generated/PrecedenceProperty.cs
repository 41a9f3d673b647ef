/*
 * Declares the string property "precedence", id Ids.PRECEDENCE, defaulting to "auto". getDefault
 * is static and ignores its context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class PrecedenceProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "precedence";
    }

    public override int getId()
    {
        return Ids.PRECEDENCE;
    }

    /// <summary>
    /// Seeds "auto", the same literal getDefault returns. Keep both in step.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "auto");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "auto";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public PrecedenceProperty(FRenderingContext rc) : base(rc)
    {
    }



}
