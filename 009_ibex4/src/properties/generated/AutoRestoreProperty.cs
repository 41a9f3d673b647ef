/*
 * Binds "auto-restore" to Ids.AUTO_RESTORE on a plain Property. The instance getName forwards to
 * static getPropertyName, so the name lives in one literal.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class AutoRestoreProperty : Property
{


    public static string getPropertyName()
    {
        return "auto-restore";
    }

    public override int getId()
    {
        return Ids.AUTO_RESTORE;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public AutoRestoreProperty(FRenderingContext rc) : base(rc)
    {
    }



}
