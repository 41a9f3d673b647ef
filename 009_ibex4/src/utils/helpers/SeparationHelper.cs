/*
 * Reads the table border model and border spacing from an object's attributes. Only the exact
 * string "separate" for border-collapse counts as separate; any other value is treated as
 * collapse.
 */
using ibex4.constants;
using ibex4.logical;
using ibex4.properties.generated;

namespace ibex4.utils.helpers;

internal abstract class SeparationHelper
{
    public static bool getIsSeparate(ObjectWithAttributes source)
    {
        var sep = source.@get(Ids.BORDER_COLLAPSE).getString(source);
        if ("separate".Equals(sep)) return true;
        return false;
    }

    public static bool getIsCollapse(ObjectWithAttributes source)
    {
        return !getIsSeparate(source);
    }

    /// <summary>
    /// Casts the border-separation property to BorderSeparationProperty and returns its block- or
    /// inline-progression component through getMps.
    /// </summary>
    public static int getBlockProgressionDimension(ObjectWithAttributes source)
    {
        return
            ((BorderSeparationProperty)source.@get(Ids.BORDER_SEPARATION))
            .@get(Ids.BLOCK_PROGRESSION_DIMENSION)
            .getMps(source);
    }

    public static int getInlineProgressionDimension(ObjectWithAttributes source)
    {
        return
            ((BorderSeparationProperty)source.@get(Ids.BORDER_SEPARATION))
            .@get(Ids.INLINE_PROGRESSION_DIMENSION)
            .getMps(source);
    }
}
