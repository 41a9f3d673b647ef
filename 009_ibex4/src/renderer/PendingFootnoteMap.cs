/*
 * Untyped object-to-object map that adds nothing to ExtendedMap.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logging;



namespace ibex4.renderer
{
    class PendingFootnoteMap : ExtendedMap<object, object>
    {
    }
}
