/*
 * Decides whether a break type forces a break: every value other than EBreakType.None returns
 * true, column included.
 */
using ibex4.constants;
using ibex4.logical;

namespace ibex4.utils.helpers;

internal abstract class PageBreakHelper
{
    public static bool causesBreak(EBreakType breaker)
    {
        if (breaker == EBreakType.None) return false;
        switch (breaker)
        {
            case EBreakType.column:
                return true;
            default:
                return true;
        }
    }
}
