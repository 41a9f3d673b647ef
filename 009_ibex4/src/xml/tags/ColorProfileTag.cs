using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// This does not override TagChild.start() because it doesn't need the intermediate format iterator for processing.
/// </summary>
internal class ColorProfileTag : Tag
{

    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
        // A color-profile-name attribute, which declares a name for the profile.
        // A src attribute, which specifies the location of the ICC color profile to be used.
        // A rendering-intent attribute, which identifies the ICC rendering intent to be applied.


        string name = attrs.get("color-profile-name");
        // A missing or empty name, or any name other than rgb or cmyk, drops the profile with a
        // warning.
        if (name == null || name.Length == 0)
        {
            Logger.getLogger().warning("found a color-profile with no color-profile-name attribute");
            return;
        }
        if (!"rgb".Equals(name) && !"cmyk".Equals(name))
        {
            Logger.getLogger().warning("the only color-profile-name values supported are 'rgb' and 'cmyk'");
            return;
        }
        FOColorProfile cpro = new FOColorProfile(rc);
        cpro.createProperties(context, attrs);
        rc.addColorProfile(name, cpro);
        // Declaring a cmyk profile switches the whole document to the CMYK colour space.
        if ("cmyk".Equals(name))
        {
            context.document.setColorSpaceCMYK();
        }
    }


    public override void end(FRenderingContext rc, XMLContext context)
    {
    }
}
