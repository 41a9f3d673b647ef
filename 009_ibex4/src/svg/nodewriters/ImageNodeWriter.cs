using ibex4.formattingobjects;
using ibex4.imageloaders;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.svg.nodes;
using ibex4.svg.paths;
using ibex4.svg.pens;
using ibex4.svg.properties;

namespace ibex4.svg.nodewriters
{

    internal class ImageNodeWriter : FNodeWriter
    {

        /// <summary>
        /// Draws an image node into the rect given by its x, y, width and height. A width or height
        /// of zero falls back to the configured SVG default size. Nodes that are nearly transparent
        /// are skipped.
        /// </summary>
        public override void Write(FSvgRenderer rend, FSvgNode node, int z_index, bool first_pass)
        {
            if (! (node is ImageNode) )
            {
                return;
            }
            ImageNode imr = (ImageNode)node;
            if (node.getOpacity().getFloat() < 0.001)
            {
                return;
            }
            /*
             * from http://www.w3.org/TR/SVG/struct.html
             * 
             * Authors must supply a value for 'units' (width) on all 'symbol' elements.
             * The specification does not have an authoritative default width or height,
             * since an SVG viewer might have very limited available windows size (as
             * small as one pixel by one pixel, or smaller for audio-only user agents).
             * 
             * Typically, the SVG document is then styled using an associated style sheet
             * that sets the properties 'width' and 'height' on the 'SVG' element or mapped
             * from width (or height) HTML or CSS attributes.
             * 
             * If the SVG document has no such stylesheet then the user agent will
             * establish an initial view port.
             * 
             * Each user agent is free to determine a default width and height.
             * 
             * If a user agent has a similar width and height concept, it may repeat
             * the author-specified width and height value in the generated document.
             * 
             * Some user agents use a default width and height of 300 and 150 pixels,
             * the same initial width to height ratio as a CSS2 replaced element.
             * 
             * Other user agents use other initial size to ratio mappings.
             * 
             * The normative text is in CSS2 :
             * 
             * http://www.w3.org/TR/REC-CSS2/visudet.html#inline-replaced-width
             * 
             * Is 300 pixels right?
             * 
             * Looks like there's disagreement on WHATWG too :
             * 
             * http://www.webkit.org/blog?viewDay=2006-01-16
             */
            float w = imr.getWidth();
            float h = imr.getHeight();
            if (w == 0f)
            {
                w = rend.getRC().Settings.SVGDefaultWidthPoints;
            }
            if (h == 0f)
            {
                h = rend.getRC().Settings.SVGDefaultHeightPoints;
            }

            SvgRect r = new SvgRect(imr.getX(), imr.getY(), w, h);


            FRenderingContext rc = rend.getRC();
            LogicalImage img = imr.getLogicalImage(rc, null);
            if (img != null)
            {
                
                if(img is VectorImage)
                {
                    int ww = img.getWidthMps();
                    int hh = img.getHeightMps();
                    // The vector image size is clamped to at least 1 mps, so that scaling the
                    // image to the rect never divides by zero.
                    if (ww == 0)
                    {
                        ww = 1;
                    }
                    if (hh == 0)
                    {
                        hh = 1;
                    }
                    rend.ReferenceExternalImage_Vector(rc, (VectorImage)img, r, ww, hh);
                    return;
                }
                rend.ReferenceExternalImage_Bitmap(rc, img, r);
            }
        }
    }
}
