/*
 * Writes one bitmap image draw into the page content by passing the base class's image name,
 * transform, scaled size and clip to the text state's possibly clipped image call.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf
{
    class BitmapInvocation : AbstractImageInvocation
    {
        public BitmapInvocation(LogicalImage image, Name image_name_pointer, PDFTransparencyGroupXObject group, int z_index, bool is_background_image)
            : base(image ,image_name_pointer , group , z_index , is_background_image)
        {

        }

        public override void writeAsPDF(FRenderingContext rc, FTextState pts)
        {
            // A zero height or width means none was set and is filled from the transparency
            // group's child bitmap size, or 1000 with no group. The group can itself report 0 when
            // its child is missing or not a BitmapImageXObject, and that 0 is then passed on. The
            // filled values are stored back into the fields, so a later call reuses them.
            if (_scaled_height == 0)
            {
                if (m_pdfTransparencyGroup == null)
                {
                    _scaled_height = 1000;
                }
                else
                {
                    _scaled_height = m_pdfTransparencyGroup.getHeightMps();
                }
            }
            if (_scaled_width == 0)
            {
                if (m_pdfTransparencyGroup == null)
                {
                    _scaled_width = 1000;
                }
                else
                {
                    _scaled_width = m_pdfTransparencyGroup.getWidthMps();
                }
            }

            pts.invokePossiblyClippedImage(rc,
                                                    _image_name_pointer,
                                                    getTransform(),
                                                    _scaled_width,
                                                    _scaled_height,
                                                    _clippingArea);
        }
    }
}
