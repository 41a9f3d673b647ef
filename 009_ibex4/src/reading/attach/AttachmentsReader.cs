/*
 * Reads the attachments part of the intermediate format. An attachments element becomes an
 * EmbeddedFilesNode, which this reader reports as its finishing node, and each attachment element
 * becomes an EmbeddedFileNode registered with the rendering context.
 */
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.attach;

internal class AttachmentsReader : XMLEventReader
{
  public AttachmentsReader()
  {
    _eventMap.Add("attachments", new AttachmentsEventHandler());
    _eventMap.Add("attachment", new AttachmentEventHandler());
  }

  protected override IFIterator getIterator(FIntermediateFormat iform)
  {
    return iform.getAttachIterator();
  }

  protected override bool finished(ObjectWithAttributes node)
  {
    return node is EmbeddedFilesNode;
  }
}

class AttachmentsEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    evnt.context.push(new EmbeddedFilesNode(rc));
  }
}

class AttachmentEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    // The node is registered before its properties are created, then pushed onto the context as
    // the current parent.
    EmbeddedFileNode fn = new EmbeddedFileNode(rc);
    rc.addAttachment(fn);

    fn.createProperties(evnt.context, evnt.attrs);

    evnt.context.push(fn);
  }
}
