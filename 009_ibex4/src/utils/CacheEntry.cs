/*
 * Holds a field name, an integer value and an optional parent object together.
 */
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.utils;

internal class CacheEntry
{
    public string? field;
    public int value;
    public ObjectWithAttributes? parent;
}
