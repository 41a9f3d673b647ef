/*
 * Reads fo:declarations and its fo:color-profile children. The declarations object is stored on
 * the rendering context. Each colour profile is filed under its color-profile-name in those stored
 * declarations, not in whatever sits on the context stack. A profile named cmyk switches the whole
 * document to a CMYK colour space.
 */
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.declarations;

internal class DeclarationsAndColourProfileReader : XMLEventReader
{
  public DeclarationsAndColourProfileReader()
  {
    _eventMap.Add("declarations", new DeclarationsEventHandler());
    _eventMap.Add("color-profile", new ColorProfileEventHandler());
  }

  protected override IFIterator getIterator(FIntermediateFormat iform)
  {
    return iform.getDeclarationsIterator();
  }

  protected override bool finished(ObjectWithAttributes node)
  {
    return node is Declarations;
  }
}

class DeclarationsEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    Declarations decs = new Declarations(rc);
    rc.setDeclarations(decs);
    decs.createProperties(evnt.context, evnt.attrs);
    evnt.context.push(decs);
  }
}

class ColorProfileEventHandler : XMLEventHandler
{
  public override void OnStart(FRenderingContext rc, XMLEvent evnt)
  {
    string name = null;
    // A missing name only logs warnings; the profile is still created, registered where possible
    // and pushed.
    if (evnt.attrs == null)
    {
      ibex4.logging.Logger.getLogger()
        .warning("found an fo:color-profile with no color-profile-name attribute");
    }
    else
    {
      // When attributes exist but the name is missing or empty, the name also fails the rgb and
      // cmyk test below, so two warnings are logged.
      name = evnt.attrs["color-profile-name"];
      if (name == null || name.Length == 0)
      {
        ibex4.logging.Logger.getLogger()
          .warning("found an fo:color-profile with no color-profile-name attribute");
      }

      if (!"rgb".Equals(name) && !"cmyk".Equals(name))
      {
        ibex4.logging.Logger.getLogger()
          .warning("the only color-profile-name values supported are 'rgb' and 'cmyk'");
      }
    }

    FOColorProfile prof = new FOColorProfile(rc);
    prof.createProperties(evnt.context, evnt.attrs);
    Declarations decs = rc.getDeclarations();

    // Without stored declarations the profile is not registered under any name, though it is still
    // pushed below.
    if (decs == null)
    {
      ibex4.logging.Logger.getLogger()
        .info("found a fo:color-profile element but parent is not a fo:declarations element");
    }
    else
    {
      decs.addColorProfile(name, prof);
    }

    if ("cmyk".Equals(name))
    {
      rc.getDocument().setColorSpaceCMYK();
    }

    evnt.context.push(prof);
  }
}
