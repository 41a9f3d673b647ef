/*
 * Holds the state of one image draw on a page: the logical image, the resource name the content
 * stream refers to, an optional transparency group wrapper, a z-index, a background flag, a
 * transform, a clipping rectangle and a scaled size. The constructor fixes the image, name, group,
 * z-index and flag. Callers then set the transform, clip and scaled size through setters before
 * writeAsPDF is called. Each subclass implements writeAsPDF from this shared state, and the
 * getters let page-building code sort and look up invocations without knowing the concrete type.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using System;

namespace ibex4.destinations.pdf
{
    // Example of new drawing invocation.

    // When you add a new drawing invocation then you must
    // also create a new one of these.  The reason is because
    // PageBuilder needs to talk about drawing invocations
    // in a general way and AbstractImageInvocation provides
    // an abstract base class to talk about drawing invocations
    // in.

    abstract class AbstractImageInvocation : IWriteable_NeedsPageState
    {
        bool _is_background_image;
        int _z_index;

        FTransform _transform;
        /// <summary>
        /// May be null; getUniqueName then returns null, and BitmapInvocation falls back to a fixed
        /// size of 1000 for any unset dimension.
        /// </summary>
        protected PDFTransparencyGroupXObject m_pdfTransparencyGroup;

        // Image Name
        protected Name _image_name_pointer;
        protected LogicalImage _logical_image = null;

        protected ClipRect _clippingArea = null;

        /// <summary>
        /// Zero means unset; BitmapInvocation replaces a zero with a size from the group or 1000
        /// when it writes.
        /// </summary>
        protected Int32 _scaled_width;
        protected Int32 _scaled_height;

        public abstract void writeAsPDF(FRenderingContext rc, FTextState pts);

        public AbstractImageInvocation(LogicalImage image, Name image_name_pointer, PDFTransparencyGroupXObject group, int z_index, bool is_background_image)
        {
            _logical_image = image;
            _image_name_pointer = image_name_pointer;
            m_pdfTransparencyGroup = group;
            _z_index = z_index;
            _is_background_image = is_background_image;
        }

        public bool getIsBackgroundImage()
        {
            return _is_background_image;
        }

        public int getZIndex()
        {
            return _z_index;
        }

        public void setScaledWidthAndHeight(int w, int h)
        {
            _scaled_width = w;
            _scaled_height = h;
        }

        /// <summary>
        /// Returns this so the width and height setters can be chained, unlike
        /// setScaledWidthAndHeight, which returns nothing.
        /// </summary>
        public AbstractImageInvocation setScaledWidth(int width)
        {
            _scaled_width = width;
            return this;
        }

        public AbstractImageInvocation setScaledHeight(int height)
        {
            _scaled_height = height;
            return this;
        }

        public int getScaledHeight()
        {
            return _scaled_height;
        }

        public int getScaledWidth()
        {
            return _scaled_width;
        }

        public void setTransform(FTransform transform)
        {
            _transform = transform;
        }

        public FTransform getTransform()
        {
            return _transform;
        }

        public void setClippingArea(ClipRect p)
        {
            _clippingArea = p;
        }

        public PDFTransparencyGroupXObject getTransparencyGroupWrapper()
        {
            return m_pdfTransparencyGroup;
        }

        /// <summary>
        /// The name comes from the transparency group, not from the image name pointer given to the
        /// constructor; with no group the result is null.
        /// </summary>
        public Name getUniqueName()
        {
            if (m_pdfTransparencyGroup != null)
            {
                return m_pdfTransparencyGroup.getName();
            }

            return null;
        }

        /// <summary>
        /// Delegates to the logical image's XObject, or returns null when no image was supplied.
        /// </summary>
        public XObject getImageXObject()
        {
            if (_logical_image != null)
            {
                return _logical_image.getXObject();
            }

            return null;
        }

        public LogicalImage getLogicalImage()
        {
            return _logical_image;
        }
    } // class AbstractImageInvocation
}
