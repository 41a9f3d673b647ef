/*
 * Formatting object with no members beyond its constructor.
 */
using ibex4.renderer;

namespace ibex4.formattingobjects;

internal class FOPageSequenceWrapper : FormattingObject
{
    public FOPageSequenceWrapper(FRenderingContext rc) : base(rc) { }
}
