/*
 * Turns region elements inside a simple-page-master into RegionTemplateInPageMaster objects. Each
 * handler subclass passes createRegionTemplate a default region name, a label for errors and an
 * index. The index is 0 to 3 for before, after, start and end, -1 for the body, and -2 and -3 for
 * the extension start and end regions. Indices -1 to 3 go to addRegion on the enclosing master,
 * while the extension regions are hung on that master's first body template. Every call pushes the
 * new template so that child elements resolve against it.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.logical;
using ibex4.masters;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.reading.masterset;

/**
 * Handle region elements.
 */
class RegionEventHandler : XMLEventHandler
{
    /// <summary>
    /// This shared builder is called by every handler below. The top of the context stack must be
    /// the simple-page-master being read; otherwise an IbexException naming errMsgName and the XML
    /// location is thrown.
    /// </summary>
    protected void createRegionTemplate(FRenderingContext rc, XMLContext context,
                                               ExtendedMap<String, String> attrs, int index,
                                               String defaultName, String errMsgName)
    {
        ObjectWithAttributes node = context.peek();

        if (!(node is FFOSimplePageMaster))
        {
            throw new IbexException(context.getXMLLocation() + " Found " + errMsgName
                        + " element not inside a simple-page-master element");
        }

        FFOSimplePageMaster simplePageMaster = (FFOSimplePageMaster)node;

        // A region without a region-name gets defaultName written into attrs before its properties
        // are set. For example, a region-before with no name is named
        // RegionNames.XSL_REGION_BEFORE.
        if (attrs.get("region-name") == null)
        {
            attrs["region-name"] = defaultName;
        }

        RegionTemplateInPageMaster template = new RegionTemplateInPageMaster(rc);

        template.SetProperties_ZOrder_Parent(attrs, context, true);
        // Index -2 needs a body region declared earlier in the same simple-page-master. With none,
        // only a severe message is logged, and the template is left unattached but is still
        // pushed.
        if (index == -2)
        {
            ExtendedList<object>? bodyRegionTemplates = simplePageMaster.getBodyRegionTemplates();
            if (ExtendedList<object>.empty(bodyRegionTemplates))
            {
                Logger.getLogger().severe("cannot have a fo:extension-region-* without first declaring a body region");
            }
            else
            {
                ((RegionTemplateInPageMaster)bodyRegionTemplates!.first()).setExtensionRegionStartTemplate(template);
            }

        }
        else
        {
            // Index -3 mirrors -2 for the extension end region and attaches to the first body
            // template.
            if (index == -3)
            {
                ExtendedList<object>? bodyRegionTemplates = simplePageMaster.getBodyRegionTemplates();
                if (ExtendedList<object>.empty(bodyRegionTemplates))
                {
                    Logger.getLogger().severe("cannot have a fo:extension-region-* without first declaring a body region");
                }
                else
                {
                    ((RegionTemplateInPageMaster)bodyRegionTemplates!.first()).setExtensionRegionEndTemplate(template);
                }

            }
            else
            {
                // Indices -1 to 3 are stored by the master itself, keyed by the index each
                // subclass passes.
                simplePageMaster.addRegion(index, template);
            }

        }

        context.push(template);
    }
}

/**
 * Handle region-body.
 */
class BodyRegionEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        // Passing -1 falls through to addRegion, the same path the four side regions take.
        createRegionTemplate(rc, evnt.context, evnt.attrs, -1,
                               RegionNames.XSL_REGION_BODY, "region-body");
    }
}

/**
 * Handle region-extension-start.
 */
class ExtensionRegionStartEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        createRegionTemplate(rc, evnt.context, evnt.attrs, -2,
                               RegionNames.XSL_REGION_EXTENSION_START,
                               "extension-region-start");
    }
}

/**
 * Handle region-extension-end.
 */
class ExtensionRegionEndEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        createRegionTemplate(rc, evnt.context, evnt.attrs, -3,
                               RegionNames.XSL_REGION_EXTENSION_END,
                               "extension-region-end");
    }
}

/**
 * Handle region-before.
 */
class BeforeRegionEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        createRegionTemplate(rc, evnt.context, evnt.attrs, 0,
                               RegionNames.XSL_REGION_BEFORE, "region-before");
    }
}

/**
 * Handle region-after.
 */
class AfterRegionEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        createRegionTemplate(rc, evnt.context, evnt.attrs, 1,
                               RegionNames.XSL_REGION_AFTER, "region-after");
    }
}

/**
 * Handle region-start.
 */
class StartRegionEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        createRegionTemplate(rc, evnt.context, evnt.attrs, 2,
                               RegionNames.XSL_REGION_START, "region-start");
    }
}

/**
 * Handle region-end.
 */
class EndRegionEventHandler : RegionEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        createRegionTemplate(rc, evnt.context, evnt.attrs, 3,
                               RegionNames.XSL_REGION_END, "region-end");
    }
}
