/*
 * Builds an FOInitialPropertySet from the element's attributes and pushes it on the context stack;
 * end just defers to the base Tag.end.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:initial-property-set.
/// </summary>
internal class InitialPropertySetTag : Tag
{
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        FOInitialPropertySet fo = new FOInitialPropertySet(rc);
        fo.SetProperties_ZOrder_Parent(attrs, context, true);
        context.push(fo);
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
        base.end(rc, context);
    }
}
