using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.root;

/// <summary>
/// Handle root element
/// <ibex:root>
///   <ibex:properties>
///     <ibex:custom ibex:name="..." ibex:value="..." />
///   </ibex:properties>
/// </ibex:root>
/// </summary>
class RootEventHandler : XMLEventHandler
{
    /// <summary>
    /// Applies the root element's attributes to the document, then marks the iterator finished so
    /// reading stops after this start event.
    /// </summary>
    public override void OnStart(FRenderingContext rc, XMLEvent ev)
    {
        // Apply property list
        ev.context.document.createProperties(ev.context, ev.attrs);

        ev.iterator.setFinished(true);
    }

    public override void OnEnd(FRenderingContext rc, XMLContext context)
    {
        base.OnEnd(rc, context);
    }
}
