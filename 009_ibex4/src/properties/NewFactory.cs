/*
 * Builds Property objects by id for the renderer. Ids with a shared instance get that instance
 * back from make(id) and getDefault. Other ids are constructed by reflection from _constructors
 * and then initialised with the stored rendering context. make(id, value, precision) turns the
 * result into a specified, writable property: it swaps a shared instance for a fresh one from
 * makeNew, so this method never sets a value on the shared one. For ids flagged in cached it keeps
 * one property per value. createPropertiesUsingExpander hands shorthand ids to an expander instead
 * of creating a property.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.logging;
using ibex4.logical;
using ibex4.properties.shorthand;
using ibex4.renderer;

namespace ibex4.properties;

/// <summary>
/// Property factory which hands out shared properties where they exist and caches specified properties
/// per id and value.
/// </summary>
internal class NewFactory : BasePropertyFactory
{
	/// <summary>
	/// Context passed to the constructors in makeNew and makeSingleSharedInstance and to every
	/// initialise and setSpecified call here; set once by the constructor.
	/// </summary>
	private FRenderingContext? _rc;
	/// <summary>
	/// Empty argument list, so make and createPropertiesUsingExpander invoke parameterless
	/// constructors; a constructor that needs arguments throws, and the exception leaves the result
	/// null.
	/// </summary>
	private readonly object?[] _constructorParms = [];
	/// <summary>
	/// Per-id map from specified value to the property made for it; each inner map is created on
	/// first use in make(id, value, precision).
	/// </summary>
	private readonly ExtendedMap<int, object> property_cache = new ExtendedMap<int, object>();

    public NewFactory(FRenderingContext rc)
    {
        _rc = rc;
        // The instance is discarded; any effect comes from constructing it, and that happens
        // before the shared properties are populated.
        _ = new Ids();
        populateSharedProperties();
    }

    public Property? make(int id)
    {
        // A shared instance is returned as is, without initialise being called on it again.
        Property? result = _sharedProperties[id];
        if (result != null) return result;

        System.Reflection.ConstructorInfo? constructor = _constructors[id];
        if (constructor is null) return null;

        try
        {
            object? obj = constructor.Invoke(_constructorParms);
            result = obj as Property;
        }
        catch (Exception) { result = null; }

        // Only freshly constructed properties are initialised here; an exception or a non-Property
        // object leaves the result null.
        if (result != null) result.initialise(_rc!);
        return result;
    }

	public void createPropertiesUsingExpander(FRenderingContext rc, ObjectWithAttributes container, int id, string value)
	{
        // An expander registered with the context wins; otherwise the id's constructor is tried as
        // a parameterless expander, and a failed or wrong-typed construction leaves nothing to
        // expand.
        ShortHandPropertyExpander? expander = rc.getExpander(id);
        if (expander is null)
        {
            System.Reflection.ConstructorInfo? constructor = _constructors[id];
            if (constructor is null) return;
            try { expander = (ShortHandPropertyExpander?)constructor.Invoke(_constructorParms); }
            catch (Exception) { }
        }
        expander?.createRealProperties(rc, container, value);
	}

    public Property? make(int id, string? value, int required_precision)
    {
        Property? result = null;
        // Example: the first call for a cached id with "2pt" creates the inner map, misses, then
        // builds and stores a property. A later call with "2pt" returns that same object if its
        // getPrecision equals required_precision; otherwise a new one is built and replaces it
        // under "2pt".
        if (cached[id])
        {
            ExtendedMap<object, object>? @new = (ExtendedMap<object, object>?)property_cache.get(id);
            if (@new is null)
            {
                @new = new ExtendedMap<object, object>();
                property_cache.Add(id, @new);
            }
            result = (Property?)@new.getObject(value);
            if (result != null && result.getPrecision() == required_precision) return result;
            // If make returns null, control falls through to the uncached path below.
            result = make(id);
            if (result != null)
            {
                // The shared instance must not receive a value, so a separate writable instance is
                // built; the ! assumes makeNew succeeds.
                if (result == _sharedProperties[id])
                {
                    result = makeNew(id);
                    result!.setReadOnly(false);
                }
                result!.setSpecified(_rc!, value!);
                // Overwrites any entry for this value that was made at a different precision.
                @new.setObject(value, result);
                return result;
            }
        }

        // Uncached ids get a new specified property on every call.
        result = make(id);
        if (result != null)
        {
            if (result == _sharedProperties[id])
            {
                result = makeNew(id);
                result!.setReadOnly(false);
            }
            result!.setSpecified(_rc!, value!);
        }
        return result;
    }

    /// <summary>
    /// Returns the property which should be used if this instance of Property is not applied to the node.
    /// </summary>
    public Property? getDefault(int id)
    {
        // Same shared-first lookup as make(id); the fallback differs by logging an unsupported id.
        Property? result = _sharedProperties[id];
        if (result != null) return result;

        System.Reflection.ConstructorInfo? constructor = _constructors[id];
        if (constructor is null)
        {
            // The log names the id only when it indexes into Ids.names; an out-of-range id returns
            // null without a message.
            if (id >= 0 && id < Ids.names.Length)
                Logger.getLogger().severe("The attribute '" + Ids.names[id] + "' is not supported");
            return null;
        }

        object?[] cparms = [];
        Property? no_value = null;
        try { no_value = (Property?)constructor.Invoke(cparms); }
        catch (Exception) { }
        if (no_value != null) no_value.initialise(_rc!);
        return no_value;
    }

    /// <summary>
    /// Create a new property, bypassing the shared instances.
    /// </summary>
    public Property? makeNew(int id)
    {
        // Never returns the shared instance: it constructs with the context as the sole argument,
        // initialises the result, and returns null if the id has no constructor or construction
        // fails.
        System.Reflection.ConstructorInfo? constructor = _constructors[id];
        if (constructor is null)
        {
            if (id >= 0 && id < Ids.names.Length)
                Logger.getLogger().severe("The attribute '" + Ids.names[id] + "' is not supported");
            return null;
        }

        object?[] cparms = [_rc];
        Property? no_value = null;
        try { no_value = (Property?)constructor.Invoke(cparms); }
        catch (Exception) { }
        if (no_value != null) no_value.initialise(_rc!);
        return no_value;
    }

    /// <summary>
    /// Base-class hook for building a shared instance; the body is the same as makeNew.
    /// </summary>
    public override Property? makeSingleSharedInstance(int id)
    {
        System.Reflection.ConstructorInfo? constructor = _constructors[id];
        if (constructor is null)
        {
            if (id >= 0 && id < Ids.names.Length)
                Logger.getLogger().severe("The attribute '" + Ids.names[id] + "' is not supported");
            return null;
        }

        object?[] cparms = [_rc];
        Property? no_value = null;
        try { no_value = (Property?)constructor.Invoke(cparms); }
        catch (Exception) { }
        if (no_value != null) no_value.initialise(_rc!);
        return no_value;
    }
}
