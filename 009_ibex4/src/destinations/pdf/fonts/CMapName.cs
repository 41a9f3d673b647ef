/*
 * Supplies the Registry, Ordering and Supplement values that CIDFontType2 writes into its
 * CIDSystemInfo.
 */
using ibex4.renderer;

namespace ibex4.destinations.pdf.fonts;

internal class CMapName
{
    public static string _registry = "Adobe";
    private string _ordering_ucs = "UCS";
    private string _ordering_identity = "Identity";

    public int _supplement;

    /// <summary>
    /// With supplement 0 this gives "Adobe-UCS-0".
    /// </summary>
    public string getFullName()
    {
        String name = "";
        name += _registry + "-" + _ordering_ucs + "-" + _supplement;
        return name;
    }


    /// <summary>
    /// Returns UCS when TrueType fonts are embedded and Identity otherwise.
    /// </summary>
    public string getOrdering( FRenderingContext rc )
    {
        if ( rc.Settings.EmbedTrueTypeFonts )
        {
            return _ordering_ucs;
        }

        return _ordering_identity;
    }
}
