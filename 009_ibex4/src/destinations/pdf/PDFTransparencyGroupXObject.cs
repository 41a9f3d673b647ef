/*
 * An XObject that wraps one child image XObject as a transparency group. It reports the child as
 * its dependent object, uses no fonts, prefixes its unique name with "tg", and passes on the
 * child's size.
 */
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;

namespace ibex4.destinations.pdf
{
    // Dictionary with stream that contains the PDF form of a Transparency Group XObject.
    class PDFTransparencyGroupXObject : XObject
    {
        /// <summary>
        /// Null until setImageXObject is called.
        /// </summary>
        private XObject _child_image;

        public PDFTransparencyGroupXObject(FRenderingContext InRc, FPDFObjectNum InNumber)
            : base(InRc, InNumber)
        {
        }

        public void setImageXObject(XObject child)
        {
            _child_image = child;
        }

        public override XObject getDependendentObject()
        {
            return _child_image;
        }


        protected override bool getUsesFonts()
        {
            return false;
        }

        public override string getPrefixForUniqueName()
        {
            return "tg";
        }

        // Height In Mps
        public int getHeightMps()
        {
            // Only a BitmapImageXObject child has a size; a missing or other child yields 0, which
            // BitmapInvocation then uses as its scaled size.
            if (_child_image == null)
                return 0;
            if (_child_image is BitmapImageXObject)
                return ((BitmapImageXObject)_child_image).getHeightMps();
            return 0;
        }

        // Width In Mps
        public int getWidthMps()
        {
            if (_child_image == null)
                return 0;
            if (_child_image is BitmapImageXObject)
                return ((BitmapImageXObject)_child_image).getWidthMps();
            return 0;
        }
    };
}
