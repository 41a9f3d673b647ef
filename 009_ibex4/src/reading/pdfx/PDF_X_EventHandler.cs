/*
 * Reads the pdfx element into a PDF_X_Node and fills rc's PDF/X settings, switching PDF/X output
 * on only if every step succeeds. The node is stored and pushed before the try, so it stays in
 * place when setup fails. A colour profile is mandatory and must exist either as given or relative
 * to the source document's base. The document colour space is forced to CMYK, and the four
 * descriptive attributes get fixed defaults when missing or empty.
 */
using ibex4.constants;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml;

namespace ibex4.reading.pdfx;

/// <summary>
/// Handle pdfx processing instructions.
/// </summary>
internal class PDF_X_EventHandler : XMLEventHandler
{
    public override void OnStart(FRenderingContext rc, XMLEvent evnt)
    {
        PDF_X_Node node = new PDF_X_Node(rc);

        rc.setPDFXNode(node);

        node.createProperties(evnt.context, evnt.attrs);
        evnt.context.push(node);

        try
        {
            FPDFXInfo info = rc.getPDF_X_Info();

            info.colorProfileFileName = evnt.attrs.get("color-profile-file-name");
            // A missing or empty color-profile-file-name throws into the catch below, which logs a
            // warning and disables PDF/X.
            if (StringHelper.empty(info.colorProfileFileName))
            {
                throw new Exception("attribute color-profile-file-name is mandatory when using ibex:pdfx");
            }

            // if not try to use path to xml source
            ExtendedList<object>? uri = rc.getDocument().getBaseUri_XML();
            String? xmlBase = null;
            if (uri != null && uri.size() > 0)
            {
                xmlBase = (String)uri.first();
            }

            String PROTOCOL = "file:///";
            int PROTOCOL_LEN = PROTOCOL.Length;

            if (xmlBase != null && xmlBase.StartsWith(PROTOCOL))
            {
                xmlBase = xmlBase.Substring(PROTOCOL_LEN, xmlBase.Length - PROTOCOL_LEN);
            }

            // A profile not found as given is retried as base/name, so icc/p.icc becomes
            // D:/src/icc/p.icc. If that also fails, the exception aborts PDF/X setup.
            if (!IOHelper.FileExists(info.colorProfileFileName))
            {
                info.colorProfileFileName = xmlBase + "/" + info.colorProfileFileName;

                if (!IOHelper.FileExists(info.colorProfileFileName))
                {
                    throw new Exception("specified color profile file [" + info.colorProfileFileName
                        + "] does not exist");
                }

            }

            // The switch to CMYK happens before the defaults below, and the catch does not undo it
            // if a later step throws.
            if (rc.getDocumentColorSpace() != EDocumentColorSpace.CMYK)
            {
                Logger.getLogger().info("setting color space to CMYK to support PDF/X");
                rc.getDocument().setColorSpaceCMYK();
            }

            String registryName = evnt.attrs.get("registry-name");
            if (registryName == null || registryName.Length == 0)
            {
                registryName = "http://www.color.org";
                Logger.getLogger().info("defaulting pdf/x registry name to " + registryName);
            }
            info.registryName = registryName;

            String pdfInfo = evnt.attrs.get("info");
            if (pdfInfo == null || pdfInfo.Length == 0)
            {
                pdfInfo = "none";
            }
            info.info = pdfInfo;

            String outputConditionIdentifier = evnt.attrs.get("output-condition-identifier");
            if (outputConditionIdentifier == null || outputConditionIdentifier.Length == 0)
            {
                outputConditionIdentifier = "Custom";
            }
            info.outputConditionIdentifier = outputConditionIdentifier;

            String outputCondition = evnt.attrs.get("output-condition");
            if (outputCondition == null || outputCondition.Length == 0)
            {
                outputCondition = "Not specified";
            }
            info.outputCondition = outputCondition;

            Logger.getLogger().info("creating PDF/X file");
            // This is reached only when no step above threw.
            rc.SetCreatingPDFX(true);
        }
        catch (Exception e)
        {
            Logger.getLogger().warning(e.Message + " - Cannot create PDF/X file", e);
            rc.SetCreatingPDFX(false);
        }
    }
}
