/*
 * Base for shorthand expanders. Subclasses parse a value and call setAttributeIfNotAlreadySet,
 * which adds a property only where the container has no non-inherited one for that id, or where
 * the existing one reports a lower precision level. overridePrecisionLevel and
 * restorePrecisionLevel bracket a call so that one expander can write at another shorthand's
 * level.
 */
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.properties.shorthand;

/// <summary>
/// Converts specified shorthand strings to real properties.
/// </summary>
internal abstract class ShortHandPropertyExpander
{
    /// <summary>
    /// Used instead of each call's precisionLevel while _precisionLevelIsOverridden is set.
    /// </summary>
    private int _overridePrecisionLevel;
    private bool _precisionLevelIsOverridden;

    /// <summary>
    /// Name of the shorthand property.
    /// </summary>
    public abstract string getName();

    /// <summary>
    /// Used to create real properties in given context.
    /// </summary>
    public abstract void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string? specified);

    /// <summary>
    /// An absoluteId of 0 means there is no second id to set.
    /// </summary>
    protected void setAttributeIfNotAlreadySet(FRenderingContext rc, ObjectWithAttributes container, int relativeId, int absoluteId, string? value, int precisionLevel)
    {
        setAttributeIfNotAlreadySet(rc, container, relativeId, value, precisionLevel);
        if (absoluteId != 0)
        {
            setAttributeIfNotAlreadySet(rc, container, absoluteId, value, precisionLevel);
        }
    }

    protected void setAttributeIfNotAlreadySet(FRenderingContext rc, ObjectWithAttributes container, int id, string? value, int precisionLevel)
    {
        // A missing part (null) leaves the container untouched.
        if (value is null || container is null) return;

        int level = precisionLevel;
        if (_precisionLevelIsOverridden)
        {
            level = _overridePrecisionLevel;
        }

        bool add_value = false;
        // Only a non-inherited property for this id can block the shorthand; an inherited one is
        // replaced.
        if (!container.GetHasPropertyNotInherited(id))
        {
            add_value = true;
        }
        else if (container.get(id)!.createdByLowerPrecisionLevel(level))
        {
            add_value = true;
        }

        if (add_value)
        {
            // The property is tagged with the effective level, which later shorthands compare
            // against.
            Property? prop = rc.getFactory().make(id, value, level);
            if (prop != null) // possibly unknown/unsupported attribute which was ok to ignore
            {
                prop.setCreatedByShorthandLevel(level);
                container.addProperty(id, prop);
            }
        }
    }

    public void overridePrecisionLevel(int newlevel)
    {
        _overridePrecisionLevel = newlevel;
        _precisionLevelIsOverridden = true;
    }

    public void restorePrecisionLevel()
    {
        _precisionLevelIsOverridden = false;
    }
}
