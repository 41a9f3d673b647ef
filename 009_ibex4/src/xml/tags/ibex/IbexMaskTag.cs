/*
 * Attaches a colour mask to the enclosing external graphic, built from min and max attributes in
 * the channels of the document colour space. CMYK documents get a four-channel mask and all others
 * an RGB one. Each channel starts at the full 0 to 255 range and is narrowed by whichever
 * attributes are given. After the mask, start also passes the same attributes to the document's
 * property and page-mode setters. Nothing is pushed, so end does nothing.
 */
using System;
using ibex4.collections;
using ibex4.logging;
using ibex4.logical;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.renderer;
using ibex4.destinations.pdf;

namespace ibex4.xml.tags.ibex;

internal class IbexMaskTag :Tag
{
    void addRGBMask(FOExternalGraphic ext_graphic, ExtendedMap<string, string> attrs)
    {
        ImageMaskRGB mask = new ImageMaskRGB();
        // set defaults
        mask.blueMax = mask.greenMax = mask.redMax = 255;
        mask.blueMin = mask.greenMin = mask.redMin = 0;
        // read in attributes...
        if (attrs != null && !attrs.empty())
        {
            // One try covers all six attributes, read in order. A parse failure jumps to the
            // catch, so later channels keep their defaults while earlier ones keep their parsed
            // values. For example, red-min="10" with red-max="x" gives red 10 to 255, and green
            // and blue 0 to 255.
            try
            {
                string? tmp = attrs.get("red-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.redMin = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("red-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.redMax = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("green-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.greenMin = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("green-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.greenMax = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("blue-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.blueMin = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("blue-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.blueMax = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
            }
            catch (Exception ex)
            {
                Logger.getLogger().warning("exception setting attribute of mask from ibex:mask element", ex);
            }
        }

        // The mask is set even when parsing failed part-way, carrying whatever values were read
        // before the exception.
        ext_graphic.setColorMask(mask);
    }

    void addCMYKColorMask(FOExternalGraphic ext_graphic, ExtendedMap<string, string> attrs)
    {
        ImageMaskCMYK mask = new ImageMaskCMYK();
        // set defaults
        mask.c_max = mask.m_max = mask.y_max = mask.k_max = 255;
        // As in the RGB mask, each of the four channels starts at 0 to 255.
        mask.c_min = mask.m_min = mask.y_min = mask.k_min = 0;
        // read in attributes...
        if (attrs != null && !attrs.empty())
        {
            // One try covers all eight attributes, read in the order c, m, y, k. For example, a
            // bad m-max leaves m-max, y and k at their defaults, while c-min, c-max and m-min keep
            // their parsed values.
            try
            {
                string? tmp = attrs.get("c-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.c_min = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("c-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.c_max = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("m-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.m_min = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("m-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.m_max = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("y-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.y_min = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("y-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.y_max = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("k-min");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.k_min = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
                tmp = attrs.get("k-max");
                if (tmp != null && tmp.Length > 0)
                {
                    mask.k_max = Convert.ToInt32(tmp, ibex4.utils.helpers.ByteHelper.NZFormat);
                }
            }
            catch (Exception ex)
            {
                Logger.getLogger().warning("exception setting attribute of mask from ibex:mask element", ex);
            }
        }

        ext_graphic.setColorMask(mask);
    }

    public override void start(
        FRenderingContext rc,
        XMLContext context,
        ExtendedMap<string, string> attrs,
        ibex4.intermediateformat.IFIterator Itr = null)
    {
        ObjectWithAttributes? temp = context.peek();
        // Outside an external graphic the element only warns and returns, so neither the mask nor
        // the document settings below are applied.
        if (!(temp is FOExternalGraphic))
        {
            Logger.getLogger().warning(
                "found an ibex:mask element not inside an fo:external-graphic element");
            return;
        }

        FOExternalGraphic ext_graphic = (FOExternalGraphic)temp;
        // Only CMYK selects the four-channel mask; any other colour space uses RGB.
        if (rc.getDocumentColorSpace() == ibex4.constants.EDocumentColorSpace.CMYK)
        {
            addCMYKColorMask(ext_graphic, attrs);
        }
        else
        {
            addRGBMask(ext_graphic, attrs);
        }

        // The document setters receive the mask element's own attributes. They are skipped when no
        // document is being built.
        if (context.document != null)
        {
            context.document.createProperties(context, attrs);
            context.document.setPageMode(attrs);
        }
    }

    /// <summary>
    /// Empty because start never pushes, so there is nothing to pop.
    /// </summary>
    public override void end(FRenderingContext rc, XMLContext context)
    {
        // no-op
    }
}
