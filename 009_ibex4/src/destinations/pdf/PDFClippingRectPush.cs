/*
 * Pushes a graphics state and installs a rectangular clip in it, leaving the state open for a
 * later pop; it matches the block-container variant except for the invert flag.
 */
using ibex4.collections;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.destinations.pdf;

class PDFClippingRectPush : GraphicObject
{
    private ClipRect _clip_rect = new ClipRect();
    /// <summary>
    /// Read only when a transform is present.
    /// </summary>
    private bool _invert = false;

    public PDFClippingRectPush(int offset_start_edge,
                               int offset_before_edge,
                               int inline_p_d,
                               int block_p_d,
                               bool invert)
    {
        _clip_rect.left = offset_start_edge;
        _clip_rect.inline_progression_dimension = inline_p_d;
        _clip_rect.top = offset_before_edge;
        _clip_rect.block_progression_dimension = block_p_d;
        _invert = invert;
    }

    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
        var left = _clip_rect.left;
        var top = _clip_rect.top;
        var ipd = _clip_rect.inline_progression_dimension;
        var bpd = _clip_rect.block_progression_dimension;

        // Without a transform, the layout values are used unchanged.
        if (_transform != null)
        {
            // Gives the far edge's y in y-up space. Top 2000 and height 3000 give -5000; with
            // invert set the sign is kept, giving 5000, so with an identity transform the height
            // becomes -2000 - 5000 = -7000.
            int block_p_d = -_clip_rect.top - _clip_rect.block_progression_dimension;
            if (_invert)
            {
                block_p_d *= -1;
            }

            XY pointOne = new XY(_clip_rect.left, -_clip_rect.top);
            XY pointTwo = new XY(_clip_rect.left + _clip_rect.inline_progression_dimension, block_p_d);

            _transform.transformPoint(pointOne);
            _transform.transformPoint(pointTwo);


            left = pointOne.ax;
            top = pointOne.ay;
            ipd = pointTwo.ax - pointOne.ax;
            bpd = pointOne.ay - pointTwo.ay;
        }

        var clippingPath = new ClippingPath(rc);

        clippingPath
            .dontPushGraphicsState()
            .rect(left, top, ipd,
            bpd)
            .clip();

        pts.pushGraphicsState(rc);
        pts.renderGraphicsPath(rc, clippingPath, null);
    }
}
