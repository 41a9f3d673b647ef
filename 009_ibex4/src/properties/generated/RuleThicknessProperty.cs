/*
 * Declares "rule-thickness" under Ids.RULE_THICKNESS as a Length with default "1.0pt". The default
 * is given as unparsed text, and length handling comes from the Length base.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RuleThicknessProperty : ibex4.properties.bases.Length
{


    public static string getPropertyName()
    {
        return "rule-thickness";
    }

    public override int getId()
    {
        return Ids.RULE_THICKNESS;
    }

    /// <summary>
    /// Passes "1.0pt", the literal getDefault returns. Keep both equal.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "1.0pt");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "1.0pt";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RuleThicknessProperty(FRenderingContext rc) : base(rc)
    {
    }



}
