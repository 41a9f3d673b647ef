using ibex4.logging;
using ibex4.logical;
using ibex4.properties;
using ibex4.renderer;

namespace ibex4.properties.shorthand;

/// <summary>
/// Base for shorthand properties without a handler; using one only logs that it is not implemented.
/// </summary>
internal abstract class UnimplementedShortHandProperty : ShortHandPropertyExpander
{
    /// <summary>
    /// Logs at severe level and sets no properties, so the shorthand has no effect on layout.
    /// </summary>
    public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? font)
    {
        Logger.getLogger().severe("The shorthand property handler '" + getName() + "' is not implemented");
    }
}
