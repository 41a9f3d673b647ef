/*
 * Declares the string property "retrieve-class-name", id Ids.RETRIEVE_CLASS_NAME. Its default is
 * null, both in getDefault and in what initialise passes.
 */
using ibex4.properties.bases;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.properties.generated;
internal class RetrieveClassNameProperty : StringProperty
{


    public static string getPropertyName()
    {
        return "retrieve-class-name";
    }

    public override int getId()
    {
        return Ids.RETRIEVE_CLASS_NAME;
    }

    /// <summary>
    /// Passes null as the starting value. Any handling of an absent class name depends on how the
    /// base treats null.
    /// </summary>
    public override void initialise(FRenderingContext rc)
    {
        setSpecified(rc, null);
    }

    public static string? getDefault(FRenderingContext rc)
    {
        return null;
    }


    public override string getName()
    {
        return getPropertyName();
    }


    public RetrieveClassNameProperty(FRenderingContext rc) : base(rc)
    {
    }



}
