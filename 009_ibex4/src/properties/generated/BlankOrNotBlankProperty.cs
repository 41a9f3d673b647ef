/*
 * Declares the string property "blank-or-not-blank" with id Ids.BLANK_OR_NOT_BLANK and default
 * "any". getDefault answers statically, without reading the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class BlankOrNotBlankProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "blank-or-not-blank";
    }

    public override int getId()
    {
        return Ids.BLANK_OR_NOT_BLANK;
    }

    /// <summary>
    /// Passes the same literal getDefault returns, so the two must be edited together or the
    /// starting value and reported default differ.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "any");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "any";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public BlankOrNotBlankProperty(FRenderingContext rc) : base(rc)
    {
    }



}
