using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.reading.masterset;

internal class LayoutMasterSetEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    FOLayoutMasterSet mset = new FOLayoutMasterSet(rc);
    evnt.context.push(mset);
    // Registered on the context before its parent is set, so anything reading it through the
    // context sees it at once.
    rc.setLayoutMasterSet(mset);

    //The master set needs to have a parent so that standard properties can resolve 'inherit' and use
    //default values.
    mset.setParent(rc.getDocument());
  }
}
