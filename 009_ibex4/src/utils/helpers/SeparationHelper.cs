using ibex4.constants;
using ibex4.logical;
using ibex4.properties.generated;

namespace ibex4.utils.helpers;

internal abstract class SeparationHelper
{
    /// <summary>
    /// Any border-collapse value other than "separate", including collapse variants, is treated as
    /// collapsing.
    /// </summary>
    public static bool getIsSeparate(ObjectWithAttributes source)
    {
        var sep = source.@get(EPropertyEnum.border_collapse).getString(source);
        if ("separate".Equals(sep)) return true;
        return false;
    }

    public static bool getIsCollapse(ObjectWithAttributes source)
    {
        return !getIsSeparate(source);
    }

    /// <summary>
    /// Reads the block-direction component of border-separation, in the value returned by getMps.
    /// </summary>
    public static int getBlockProgressionDimension(ObjectWithAttributes source)
    {
        return
            ((BorderSeparationProperty)source.@get(EPropertyEnum.border_separation))
            .@get(EPropertyEnum.block_progression_dimension)
            .getMps(source);
    }

    /// <summary>
    /// Reads the inline-direction component of border-separation, in the value returned by getMps.
    /// </summary>
    public static int getInlineProgressionDimension(ObjectWithAttributes source)
    {
        return
            ((BorderSeparationProperty)source.@get(EPropertyEnum.border_separation))
            .@get(EPropertyEnum.inline_progression_dimension)
            .getMps(source);
    }
}
