using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.pdfx;

/// <summary>
/// Handle role mapping elements.
/// </summary>
class RolemapEventHandler : XMLEventHandler
{
    /// <summary>
    /// Pushes a container node whose presence on the stack ends the rolemap reader.
    /// </summary>
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        evnt.context.push(new RoleMapReaderNode(rc));
    }

    /// <summary>
    /// Left empty on purpose so the rolemap node stays on the stack after its end tag.
    /// </summary>
    public override void OnEnd(FRenderingContext rc, XMLContext context)
    {
        // don't want to pop back automatically because role maps may be used later
    }
}

/// <summary>
/// Marker node for the rolemap container; the reader's finished test checks for this type.
/// </summary>
class RoleMapReaderNode : ObjectWithAttributes
{
    public RoleMapReaderNode(FRenderingContext rc) : base(rc)
    {

    }
}

/// <summary>
/// Marker node for a single rolemap entry, pushed only to balance the stack.
/// </summary>
class RoleMapEventReaderNode : ObjectWithAttributes
{
    public RoleMapEventReaderNode(FRenderingContext rc) : base(rc)
    {

    }
}
