/*
 * Declares the string property "rule-style", id Ids.RULE_STYLE, defaulting to "solid". getDefault
 * returns a constant and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RuleStyleProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "rule-style";
    }

    public override int getId()
    {
        return Ids.RULE_STYLE;
    }

    /// <summary>
    /// Seeds "solid", the same as getDefault, so edit both together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "solid");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "solid";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RuleStyleProperty(FRenderingContext rc) : base(rc)
    {
    }



}
