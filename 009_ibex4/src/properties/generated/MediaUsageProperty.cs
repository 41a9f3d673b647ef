/*
 * Declares the string property "media-usage", id Ids.MEDIA_USAGE, defaulting to "auto". The static
 * getDefault ignores its context argument.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class MediaUsageProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "media-usage";
    }

    public override int getId()
    {
        return Ids.MEDIA_USAGE;
    }

    /// <summary>
    /// Seeds "auto", the same as getDefault. Edit both literals together.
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


    public MediaUsageProperty(FRenderingContext rc) : base(rc)
    {
    }



}
