/*
 * Supplies an FOListBlock as the block object; everything else in the element's handling comes
 * from AbstractBlockTag.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.xml.tags;

internal class ListBlockTag : AbstractBlockTag
{
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs)
    {
        return new FOListBlock(rc);
    }
}
