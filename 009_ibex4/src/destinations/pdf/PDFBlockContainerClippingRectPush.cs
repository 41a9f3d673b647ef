/*
 * Emits a rectangular clip. On write it pushes a graphics state and renders a clipping path, then
 * leaves that state open so the clip covers what follows until a later graphics-state pop, such as
 * PDFClippingRectPop's.
 */
using ibex4.collections;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;

namespace ibex4.destinations.pdf;

class PDFBlockContainerClippingRectPush : GraphicObject
{
    private ClipRect _clip_rect = new ClipRect();
    public PDFBlockContainerClippingRectPush(int offset_start_edge,
                               int offset_before_edge,
                               int inline_p_d,
                               int block_p_d)
    {
        _clip_rect.left = offset_start_edge;
        _clip_rect.inline_progression_dimension = inline_p_d;
        _clip_rect.top = offset_before_edge;
        _clip_rect.block_progression_dimension = block_p_d;
    }

    public override void writeAsPDF(FRenderingContext rc, FTextState pts)
    {
        // Works on a copy, so the stored rectangle is not altered and repeated writes produce the
        // same clip.
        var clip_rect = new ClipRect();
        clip_rect.left = _clip_rect.left;
        clip_rect.top = _clip_rect.top;
        clip_rect.block_progression_dimension = _clip_rect.block_progression_dimension;
        clip_rect.inline_progression_dimension = _clip_rect.inline_progression_dimension;

        if (_transform != null)
        {
            // Layout y grows downward, so both corners are negated into y-up space before
            // transforming. Example with an identity transform: left 1000, top 2000, width 5000
            // and height 3000 give corners (1000, -2000) and (6000, -5000), hence top -2000, width
            // 5000 and height 3000.
            int block_p_d = -clip_rect.top - clip_rect.block_progression_dimension;

            XY pointOne = new XY(clip_rect.left, -clip_rect.top);
            XY pointTwo = new XY(clip_rect.left + clip_rect.inline_progression_dimension, block_p_d);

            _transform.transformPoint(pointOne);
            _transform.transformPoint(pointTwo);

            clip_rect.left = pointOne.ax;
            clip_rect.top = pointOne.ay;
            clip_rect.inline_progression_dimension = pointTwo.ax - pointOne.ax;
            clip_rect.block_progression_dimension = pointOne.ay - pointTwo.ay;
        }

        var clippingPath = new ClippingPath(rc);

        clippingPath
            .dontPushGraphicsState()
            .rect(clip_rect.left, clip_rect.top, clip_rect.inline_progression_dimension,
            clip_rect.block_progression_dimension)
            .clip();

        // The state is pushed here, before the path renders, which is why the path is told not to
        // push one itself.
        pts.pushGraphicsState(rc);
        pts.renderGraphicsPath(rc, clippingPath, null);
    }
}
