/*
 * Declares the string property "caption-side", id Ids.CAPTION_SIDE, defaulting to "before".
 * getDefault ignores its context argument and returns a constant.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class CaptionSideProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "caption-side";
    }

    public override int getId()
    {
        return Ids.CAPTION_SIDE;
    }

    /// <summary>
    /// Uses the same "before" literal as getDefault. Changing only one makes the initial value
    /// differ from the reported default.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, "before");
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return "before";
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public CaptionSideProperty(FRenderingContext rc) : base(rc)
    {
    }



}
