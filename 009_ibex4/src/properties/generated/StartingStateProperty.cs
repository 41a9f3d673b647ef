/*
 * Binds "starting-state" to Ids.STARTING_STATE on a plain Property, defaulting to "show".
 * getDefault returns that text and ignores the context.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class StartingStateProperty : Property
{


    public static string getPropertyName()
    {
        return "starting-state";
    }

    public override int getId()
    {
        return Ids.STARTING_STATE;
    }

    /// <summary>
    /// Seeds "show", matching getDefault. Both literals must change together.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "show");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "show";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public StartingStateProperty(FRenderingContext rc) : base(rc)
    {
    }



}
