/*
 * Chooses a line stacker from the line's line-stacking-strategy value. The context supplies each
 * stacker; an unknown value logs a warning and falls back to max-height.
 */
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.stackers;

internal abstract class LineStackerFactory
{
    public static AbstractLineStacker make(FRenderingContext rc, FFOLine line)
    {
        // Matching uses exact string equality. Any other value, including null, reaches the
        // warning.
        string str = line.get(Ids.LINE_STACKING_STRATEGY).getString(line);
        if (LineStackingStrategies.FONT_HEIGHT.Equals(str))
            return rc.getLineStackerFontHeight();
        if (LineStackingStrategies.LINE_HEIGHT.Equals(str))
            return rc.getLineStackerLineHeight();
        if (LineStackingStrategies.MAX_HEIGHT.Equals(str))
            return rc.getLineStackerMaxHeight();
        Logger.getLogger().warning("element has invalid value for " + Ids.names[108] + " '" + str +
            "' should be one of (" + LineStackingStrategies.FONT_HEIGHT + "," + LineStackingStrategies.LINE_HEIGHT +
            "," + LineStackingStrategies.MAX_HEIGHT + "), using " + LineStackingStrategies.MAX_HEIGHT);
        return rc.getLineStackerMaxHeight();
    }
}
