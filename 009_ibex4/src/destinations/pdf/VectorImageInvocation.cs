/*
 * Places a vector image through FTextState.invokePossiblyClippedImage, passing the transform, the
 * clipping area and sizes derived from the raw-to-scaled ratios times 1000. Any zero scaled
 * dimension is first filled in with 1000, or with the transparency group's size when a group is
 * present. The ratios default to 1, so an image with no ratios set gets 1000 in each direction.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.imageloaders;
using ibex4.renderer;

namespace ibex4.destinations.pdf;

internal class VectorImageInvocation : AbstractImageInvocation
{
    private float _raw_to_scaled_ratio_width = 1;
    private float _raw_to_scaled_ratio_height = 1;
    

    public VectorImageInvocation(VectorImage image, Name image_name_ptr, PDFTransparencyGroupXObject? group, int z_index, bool is_background_image) :
        base( image, image_name_ptr, group, z_index, is_background_image)
    {
    }

    public void setRawToScaledRatios(float w, float h)
    {
        _raw_to_scaled_ratio_width = w;
        _raw_to_scaled_ratio_height = h;
    }

    /// <summary>
    /// These setters return this so the two ratios can be set in one chained call.
    /// </summary>
    public VectorImageInvocation setRawToScaledRatioWidth(float ratio_width)
    {
        _raw_to_scaled_ratio_width = ratio_width;
        return this;
    }


    public VectorImageInvocation setRawToScaledRatioHeight(float ratio_height)
    {
        _raw_to_scaled_ratio_height = ratio_height;
        return this;
    }

    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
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

            // For example, ratios of 0.5 and 2 give 500 and 2000. A null clipping area draws the
            // image unclipped, and a product that truncates to 0 is raised to 1 by the callee.
            pts.invokePossiblyClippedImage(rc, _image_name_pointer, getTransform(),
            (int)(_raw_to_scaled_ratio_width * 1000),
            (int)( _raw_to_scaled_ratio_height * 1000),_clippingArea);
    }
}
