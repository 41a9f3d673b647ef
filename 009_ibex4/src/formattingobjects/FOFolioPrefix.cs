/*
 * A block formatting object whose createObjectOfSameClass returns a new folio prefix rather than a
 * plain block.
 */
using ibex4.interfaces;
using ibex4.renderer;

namespace ibex4.formattingobjects
{

internal class FOFolioPrefix : FOBlock
{
    public FOFolioPrefix(FRenderingContext rc) : base(rc) {}
    public override FOBlock createObjectOfSameClass(FRenderingContext rc)
    {
        return new FOFolioPrefix(rc);
    }
}
}
