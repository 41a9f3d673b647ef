/*
 * Names the compound property "border-separation", with id Ids.BORDER_SEPARATION and default
 * "0pt". Parsing and splitting of the value come from BorderSeparationCompoundProperty. The
 * default is given here as a string.
 */
using ibex4.properties.bases;
using ibex4.properties.compound;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BorderSeparationProperty : BorderSeparationCompoundProperty
{


    public static string getPropertyName()
    {
        return "border-separation";
    }

    public override int getId()
    {
        return Ids.BORDER_SEPARATION;
    }

    /// <summary>
    /// Hands the base the unparsed text "0pt", matching getDefault. Keep the two literals
    /// identical.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "0pt");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "0pt";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BorderSeparationProperty(FRenderingContext rc) : base(rc)
    {
    }



}
