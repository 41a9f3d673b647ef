namespace ibex4.destinations.pdf
{
    using System;
    using ibex4.utils.helpers;
    using ibex4.renderer;

    static class FOp_BezierCurve
    {
        /// <summary>
        /// Draw a curve from the current point to the point from the point (X,Y) using (Control1X,Control1Y)
        /// and (Control2X,Control2Y) as Bezier control points.
        /// </summary>
        public static void Execute(FRenderingContext rc,
            Int32 Control1X, Int32 Control1Y,
            Int32 Control2X, Int32 Control2Y,
            Int32 X, Int32 Y)
        {
            rc.space();
            // All six values are integers in 1/1000 pt; the curve starts at the current point.
            PDFReal.getBytesFromMps(rc, Control1X);
            rc.space();
            PDFReal.getBytesFromMps(rc, Control1Y);
            rc.space();
            PDFReal.getBytesFromMps(rc, Control2X);
            rc.space();
            PDFReal.getBytesFromMps(rc, Control2Y);
            rc.space();
            PDFReal.getBytesFromMps(rc, X);
            rc.space();
            PDFReal.getBytesFromMps(rc, Y);
            rc.space();
            rc.write(BYTES);
        }

        /** the CURV_SECTION command as a sequence of bytes */
        public static readonly byte[] BYTES = ByteHelper.getBytes("c");
    }
}
