/*
 * Handles fo:external-graphic. It builds an FOExternalGraphic, turns its src into a file name and
 * asks the rendering context to load the image at an optional dpi. When an image comes back, it is
 * attached to the graphic and its image object is written through the catalog if one exists. The
 * graphic is then appended to the current text destination. The graphic is pushed on both context
 * stacks in every case.
 */
using ibex4.constants;
using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regularex;
using ibex4.renderer;
using ibex4.utils.helpers;
using System;
using ibex4.intermediateformat;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// Implements 'fo:external-graphic' element
/// </summary>
internal class ExternalGraphicTag : Tag
{

    public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
        FOExternalGraphic image = new FOExternalGraphic(rc);
        image.SetProperties_ZOrder_Parent(attrs, context, true);

        // This is only a warning; a graphic outside a block is still processed.
        if (context.getContainingBlock() == null)
        {
            Logger.getLogger().warning("found an fo:external-graphic not inside an fo:block");
        }

        RegexWrapper regex;
        // src is normally url(' ') or url(" ") or url( xxx ), but some documents have a plain file name

        string src = image.get(Ids.SRC).getString(image);
        ExtendedList<LogicalImage> list = null;
        if (src == null)
        {
            string info = "external-graphic element at " + image.getXMLLocation() + " has no " + Ids.names[224] + " attribute";
			Logger.getLogger().warning(info);
		}
		else
		{
            // Group 1 captures an optional opening quote, and \1 requires the same quote before
            // the closing bracket; group 2 holds the name, so url('a.png') yields a.png.
            regex = rc.getRegexWrapperFactory().make("^url\\(\\s*(['|\"]?)(.*)\\1\\s*\\)$");
            string filename = "";
            if (regex.getIsMatch(src))
            {
                filename = regex.execute(src).value(0, 2);
            }
            else
            {
                // Any value not in url() form, such as a plain file name, is used as it stands.
                filename = src;
            }

			// The value -1 is passed when no dpi is given or it cannot be read as an integer, for
			// example auto.
			int dpi = -1;
        	if (image.GetHasPropertyNotInherited(Ids.DPI))
        	{
        		try
				{
                    dpi = image.get(Ids.DPI).getInteger(image); // its either number or auto
				}
				catch (Exception)
				{ //  ignore
                }
			}
			list = rc.getImage(filename, image, dpi, attrs);
            // A null or empty list leaves the graphic without an image and keeps it out of the
            // text destination; otherwise only the first image is used.
            if (list != null && list.Count > 0)
            {
                LogicalImage logical_image = list.getAt(0);
                image.setImage(logical_image);
                logical_image.setLogicalName(filename);
                logical_image.setFileName(filename);
				rc.createImageXObjectIfNeeded(logical_image);
                FCatalog d = rc.getCatalog();
                if (d != null)
                {
                    ExtendedList<object> temp = new ExtendedList<object>();
                    XObject xob = logical_image.getXObject();
                    if (xob != null)
                    {
                        FPageTree.writeUnwrittenImageOrTransparencyGroup(rc, temp, xob);
                        FPageTree.writeUnwrittenImageOrTransparencyGroup(rc, temp, xob);
                        d.writeRenderedObjectsAndRememberThem(temp);
                    }
                }
                Tag.appendInlineToCurrentTextDestination(context, image);
            }
		}
        context.push(image);
	}
}
