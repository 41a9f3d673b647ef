/*
 * Expands border by running the same value through the left, right, top and bottom expanders the
 * context provides, so all four sides get the same width, style and colour.
 */
using ibex4.constants;
using ibex4.renderer;
using ibex4.logical;

namespace ibex4.properties.shorthand;

/// <summary>
/// border = [width|style|color], applied through the individual side expanders.
/// </summary>
internal class BorderProperty : ShortHandPropertyExpander
{
    public override string getName()
    {
        return getPropertyName();
    }

    public static new string getPropertyName()
    {
        return "border";
    }

    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? s)
    {
        ShortHandPropertyExpander? sp = rc.getExpander(Ids.BORDER_LEFT);
        if (sp != null)
        {
            // The override tags the created properties with the border level instead of the side's
            // own level. Restoring afterwards matters because the context's expander instance is
            // reused: without it, later border-left values would keep the border level. A side
            // with no registered expander is skipped.
            sp.overridePrecisionLevel(PrecisionLevels.BORDER);
            sp.createRealProperties(rc, container, s);
            sp.restorePrecisionLevel();
        }

        sp = rc.getExpander(Ids.BORDER_RIGHT);
        if (sp != null)
        {
            sp.overridePrecisionLevel(PrecisionLevels.BORDER);
            sp.createRealProperties(rc, container, s);
            sp.restorePrecisionLevel();
        }

        sp = rc.getExpander(Ids.BORDER_TOP);
        if (sp != null)
        {
            sp.overridePrecisionLevel(PrecisionLevels.BORDER);
            sp.createRealProperties(rc, container, s);
            sp.restorePrecisionLevel();
        }

        sp = rc.getExpander(Ids.BORDER_BOTTOM);
        if (sp != null)
        {
            sp.overridePrecisionLevel(PrecisionLevels.BORDER);
            sp.createRealProperties(rc, container, s);
            sp.restorePrecisionLevel();
        }
    }
}
