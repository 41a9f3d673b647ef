using ibex4.collections;
using ibex4.intermediateformat;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Handles fo:title.
/// </summary>
internal class TitleTag : Tag
{
    /// <summary>
    /// Ignores the title element: start creates nothing and moves the iterator past the element's
    /// whole content.
    /// </summary>
    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string>? attrs, IFIterator? Itr = null)
    {
        context.current_itr.skipRestOfCurrentElement();
    }
}
