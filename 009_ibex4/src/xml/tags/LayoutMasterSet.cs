/*
 * A plain ObjectWithAttributes subclass that only forwards the rendering context to its base
 * constructor.
 */
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// For ObjectWithAttributes.
/// </summary>
internal class LayoutMasterSet : ObjectWithAttributes
{
    public LayoutMasterSet(FRenderingContext rc)
        : base(rc)
    {
    }
}
