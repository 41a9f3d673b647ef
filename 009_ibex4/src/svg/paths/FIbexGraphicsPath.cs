/*
 * Records an SVG drawing path as a list of GPPart objects in the order the commands arrive. It
 * also tracks the current point, so relative coordinates can be turned into absolute ones as each
 * part is added. Each drawing method adds its part, then moves the current point to where that
 * part ends. The smooth-curve commands read state left by the call before them: the last cubic
 * control point, and the last quadratic control point with the part it made. Text is added as
 * GPText parts measured in the node's font. Callers read the result back through getParts,
 * getContainingRect and getMarkerPlacementPoint.
 */
using System;
using ibex4.color;
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.svg.nodewriters;
using ibex4.svg.nodes;
using ibex4.svg.properties;

namespace ibex4.svg.paths {

    internal class FIbexGraphicsPath {
        
        /// <summary>
        /// Current point x, the base for relative coordinates; updated by every drawing method.
        /// </summary>
        private float _x=0;

        private float _y=0;

        /// <summary>
        /// Second control point of the last cubic curve, reflected by CurveToCubicSmooth to get its
        /// first control point.
        /// </summary>
        private SvgPoint _control_pt2 = null;

        /// <summary>
        /// Quadratic control point of the last CurveToQuadratic call, used only while _quad_part is
        /// still the last part.
        /// </summary>
        private SvgPoint _quad_control = null;

        /// <summary>
        /// The part built by the last CurveToQuadratic; comparing it by reference with the last
        /// part shows whether the previous command was a quadratic curve.
        /// </summary>
        private GPPart _quad_part = null;

        protected float _pre_translate_x;

        protected float _pre_translate_y;

        /// <summary>
        /// Set only by setPreTranslate; the pre-translate values are just stored and returned here.
        /// </summary>
        private bool _pre_translate = false;

        private String fill_rule = null;
        public void setFillRule(String str) {
            fill_rule = str;
        }

        public String getFillRule() {
            return fill_rule;
        }

        public void setPreTranslate(float x, float y) {
            _pre_translate = true;
            _pre_translate_x = x;
            _pre_translate_y = y;
        }

        public bool getPreTranslate() {
            return _pre_translate;
        }

        private ExtendedList<GPPart> m_parts = new ExtendedList<GPPart>();

        public int size() {
            if (m_parts == null) {
                return 0;
            }
            return m_parts.Count;
        }

        public float getPreTranslateX() {
            return _pre_translate_x;
        }

        public float getPreTranslateY() {
            return _pre_translate_y;
        }

        public void addRect(float x, float y, float width, float height) {
            m_parts.push_back(new GPRect(x, y, width, height));
            _x =x;
            _y = y;
        }

        public ExtendedList<GPPart> getParts() {
            return m_parts;
        }

        /// <summary>
        /// The font is picked from the first character. If that font covers every character, one
        /// GPText is added for the whole string. Otherwise each character becomes its own part,
        /// measured with the font chosen for it, and x moves on by its width. For example, widths
        /// of 6000 and 4000 millipoints put the second letter 6 points after the first.
        /// </summary>
        public void addText(FRenderingContext rc, FSvgNode node, float x, float y, string buffer, bool need_len, string decoration) {
            if (buffer == null || buffer.Length == 0) {
                return;
            }
      
            SvgFontData font_info = FSvgRenderer.getFontHandle(rc, node, buffer[0]);
            ibex4.interfaces.ILogicalFont font_handle = rc.getFont(font_info.font_handle);
            if (font_handle == null) {
                return;
            }
            // check if all characters are in that font
            bool all_supported = true;
            for (int i = 0; i < buffer.Length; i++) {
                if (!font_handle.getSupportsCodePoint(buffer[i])) {
                    all_supported = false;
                    break;
                }
            }
            if (all_supported) {
                GPText text_part = new GPText(x, y, buffer, decoration);
                int len = MeasureTextMps(rc, node, buffer);
                // Widths come back in millipoints, so 12000 becomes a length of 12 points.
                text_part.setLen(len * 0.001f);
                if (node is TSpanNode) {
                    TSpanNode tspan = (TSpanNode)node;
                    // A tspan with a forced length keeps the measured length in unforced_length
                    // and uses the forced value as the part's length.
                    if (tspan.forced_length != null) {
                        text_part.forced_length = tspan.forced_length;
                        text_part.unforced_length = text_part.getLen();
                        text_part.setLen(text_part.forced_length.getFloat());
                    }
                }
                m_parts.push_back(text_part);
            } else {
                for (int i = 0; i < buffer.Length; i++) {
                    string letter = new string(buffer[i], 1);
                    GPText text_part = new GPText(x, y, letter, decoration);
                    int len = MeasureTextMps(rc, node, letter);
                    x += len * 0.001f;
                    text_part.setLen(len * 0.001f);
                    m_parts.push_back(text_part);
                }
            }
        }

        /// <summary>
        /// A single character uses the font found for that character; longer text uses the node's
        /// own font and size. It sums the per-character widths and returns 0 if the font cannot be
        /// resolved.
        /// </summary>
        public static int MeasureTextMps(FRenderingContext rc, FSvgNode node, string buffer) {
            SvgFontData font_info;
            if (buffer.Length == 1) {
                font_info = FSvgRenderer.getFontHandle(rc, node, buffer[0]);
            } else {
                font_info = FSvgRenderer.getFontHandleAndFontSize(rc, node);

            }

            ibex4.interfaces.ILogicalFont fh = rc.getFont(font_info.font_handle);
            if (fh == null) {
                return 0;
            }

            int len = 0;

            String buffer_str = buffer.ToString();
            for (int i = 0; i < buffer_str.Length; i++) {
                char c = buffer_str[i];
                len += fh.getWidthOf(c, 0, font_info.font_size_pts);
            }

            // only need to return this as milli points
            return len;
        }

        /// <summary>
        /// Relative moves are offset from the current point, e.g. current point (10, 5) with
        /// relative (3, -2) moves to (13, 3).
        /// </summary>
        public FIbexGraphicsPath moveTo( float x, float y, MoveType type) {
            if (type == MoveType.Relative) {
                x += _x;
                y += _y;
            }
            m_parts.push_back(new GPMoveTo(x, y));
            _x =x;
            _y = y;
            return this;
        }

        /// <summary>
        /// Adds the close marker, then takes the current point back to the most recent GPMoveTo
        /// found by scanning backward. If the next command is a relative move with at least two
        /// coordinates, an explicit move to that start point is added. Without an earlier move, the
        /// relative-move case restarts from (0, 0) and the other case leaves the current point
        /// unchanged.
        /// </summary>
        public void closePath( EPathCommand NextCommand,  float[] next_coords, int next_coord_count) {
            m_parts.push_back(GPClosePath.INSTANCE);

            GPMoveTo last_move_to = null;

            int i = size() - 1;
            while (i >= 0) {
                if (m_parts[i] is GPMoveTo) {
                    last_move_to = (GPMoveTo)m_parts[i];
                    break;
                }
                --i;
            }
            if (NextCommand == EPathCommand.MoveToRelative) {
                if (next_coord_count >= 2) {
                    _x = 0;
                    _y = 0;
                    if (last_move_to != null) {
                        _x = last_move_to.x;
                        _y = last_move_to.y;
                    }
                    m_parts.push_back(new GPMoveTo(_x, _y));
                }
            } else {
                if (last_move_to != null) {
                    _x = last_move_to.x;
                    _y = last_move_to.y;
                }
            }
        }

        /// <summary>
        /// Only adds the close marker; the current point and the curve state are left as they were.
        /// </summary>
        public void closePath() {
            m_parts.push_back(GPClosePath.INSTANCE);
        }

        public FIbexGraphicsPath curveToCubic(SvgPoint end,  SvgPoint control1,  SvgPoint control2) {
            return curveToCubic(end, control1, control2, false);
        }

        /// <summary>
        /// When relative, the passed points are shifted in place, so the caller's objects hold
        /// absolute coordinates afterwards. control2 is kept as the reflection source for a
        /// following smooth cubic.
        /// </summary>
        public FIbexGraphicsPath curveToCubic(SvgPoint end, SvgPoint control1, SvgPoint control2, bool relative) {
            if (relative) {
                end.x += _x;
                end.y += _y;
                control1.x += _x;
                control2.x += _x;
                control1.y += _y;
                control2.y += _y;
            }
            SvgPoint start = new SvgPoint(_x, _y);
            m_parts.push_back(new GPCurveTo(start, end, control1, control2));
            _x = end.x;
            _y = end.y;
            _control_pt2 = control2;
            return this;
        }

        public FIbexGraphicsPath lineTo(float x, float y, MoveType movetype) {
            if (movetype == MoveType.Relative) {
                x += _x;
                y += _y;
            }
            m_parts.push_back(new GPLineTo(x, y));
            _x = x;
            _y = y;
            return this;
        }

        /// <summary>
        /// Only x changes; y stays at the current point, and a relative x is offset from the
        /// current x.
        /// </summary>
        public void lineToHorizontal(float x, bool relative) {
            float y = _y;
            if (relative) {
                x += _x;
            }
            m_parts.push_back(new GPLineTo(x, y));
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Only y changes; x stays at the current point, and a relative y is offset from the
        /// current y.
        /// </summary>
        public void lineToVertical(float y, bool relative) {
            float x = _x;
            if (relative) {
                y += _y;
            }
            m_parts.push_back(new GPLineTo(x, y));
            _x = x;
            _y = y;
        }

        public void circle(float cx, float cy, float r) {
            m_parts.push_back(new GPCircle(cx, cy, r));
            _x = cx;
            _y = cy;
        }

        public void ellipse(float cx, float cy, float width, float height, float pre_translate_x, float pre_translate_y) {
            if ((width == 0) && (height == 0)) {
                // don't draw anything. if we move to cx cy, then it paints the background
                // and that is bad if the surrounding element has a border
                return;
            }
            // A zero width leaves a vertical line from the centre, of length height; a zero height
            // leaves a horizontal line of length width.
            if (width == 0) {
                moveTo(cx, cy, MoveType.Absolute);
                lineTo(cx, (cy + height), MoveType.Absolute);
            }
            else if (height == 0) {
                moveTo(cx, cy, MoveType.Absolute);
                lineTo((cx + width), cy, MoveType.Absolute);
            }
            else {
                m_parts.push_back(new GPEllipse(cx, cy, width, height, pre_translate_x, pre_translate_y));
            }
            // The current point ends at the centre in every drawn case, including after the line
            // cases, whose lineTo left it at the line's end.
            _x = cx;
            _y = cy;
        }

        /// <summary>
        /// Each part widens the two points passed in. Only the first part receives true, so it can
        /// start the bounds from its own extent.
        /// </summary>
        public void getContainingRect(SvgPoint top_left, SvgPoint bottom_right) {
            SvgRect rect = new SvgRect(0, 0, 0, 0);
            if (m_parts != null) {
                bool first_part = true;
                foreach (GPPart part in m_parts) {
                    part.getContainingRect(top_left, bottom_right, first_part);
                    first_part = false;
                }
            }
        }

        /// <summary>
        /// After a cubic curve command, the first control point is the previous second control
        /// point reflected through the current point. For example, current (10, 10) and previous
        /// control (8, 6) give (12, 14). After any other command, the current point itself is used
        /// as the first control point. (x2, y2) becomes the reflection source for the next smooth
        /// curve.
        /// </summary>
        public FIbexGraphicsPath CurveToCubicSmooth(float x, float y, float x2, float y2, bool relative, EPathCommand LastCommand) {
            if (relative) {
                x += _x;
                y += _y;
                x2 += _x;
                y2 += _y;
            }

            // With no earlier cubic, the current point stands in, so the reflection returns the
            // current point itself.
            if (_control_pt2 == null) {
                _control_pt2 = new SvgPoint(_x, _y);
            }
            if (((LastCommand == EPathCommand.SmoothCurveToAbsolute) || (LastCommand == EPathCommand.CurveToAbsolute))  || ((LastCommand == EPathCommand.SmoothCurveToRelative) || (LastCommand == EPathCommand.CurveToRelative))) {
                float pt_x = _x - _control_pt2.x;
                float pt_y = _y - _control_pt2.y;
                _control_pt2.x = _x + pt_x;
                _control_pt2.y = _y + pt_y;

                m_parts.push_back(new GPCurveTo(_x, _y, x, y, _control_pt2.x, _control_pt2.y, x2, y2));
                _x = x;
                _y = y;
                _control_pt2 = new SvgPoint(x2, y2);
            }
            else {
                float pt_x = _x - _control_pt2.x;
                float pt_y = _y - _control_pt2.y;
                _control_pt2.x = _x + pt_x;
                _control_pt2.y = _y + pt_y;
                m_parts.push_back(new GPCurveTo(_x, _y, x, y, _x, _y, x2, y2));
                _x = x;
                _y = y;
                _control_pt2 = new SvgPoint(x2, y2);
            }
            return this;
        }

        /// <summary>
        /// Turns the quadratic into a cubic with controls two thirds of the way from each end
        /// toward the quadratic control. For example, start (0, 0), control (3, 3) and end (6, 0)
        /// give controls (2, 2) and (4, 2). The control and the new part are stored so that a
        /// following smooth quadratic can reflect them.
        /// </summary>
        public FIbexGraphicsPath CurveToQuadratic(SvgPoint end, SvgPoint quadratic_control1, bool relative) {
            if (relative) {
                end.x += _x;
                end.y += _y;
                quadratic_control1.x += _x;
                quadratic_control1.y += _y;
            }
            SvgPoint start = new SvgPoint(_x, _y);
            SvgPoint control1 = new SvgPoint();
            control1.x = start.x + 2 / 3.0f * (quadratic_control1.x - start.x);
            control1.y = start.y + 2 / 3.0f * (quadratic_control1.y - start.y);
            SvgPoint control2 = new SvgPoint();
            control2.x = control1.x + 1 / 3.0f * (end.x - start.x);
            control2.y = control1.y + 1 / 3.0f * (end.y - start.y);
            curveToCubic(end, control1, control2);
            _quad_control = quadratic_control1;
            _quad_part = m_parts.last();
            return this;
        }

        /// <summary>
        /// The control is the previous quadratic control reflected through the current point when
        /// the last part is a quadratic curve; otherwise the current point is the control.
        /// </summary>
        public FIbexGraphicsPath CurveToQuadraticSmooth(float x, float y, bool relative) {
            if (relative) {
                x += _x;
                y += _y;
            }
            SvgPoint q = new SvgPoint(_x, _y);
            // The reflection is used only while the last part is the very object made by
            // CurveToQuadratic, e.g. control (10, 0) at current point (20, 10) reflects to (30,
            // 20).
            if (_quad_control != null && !empty() && m_parts.last() == _quad_part) {
                q = new SvgPoint(2 * _x - _quad_control.x, 2 * _y - _quad_control.y);
            }
            return CurveToQuadratic(new SvgPoint(x, y), q, false);
        }

        public FIbexGraphicsPath ellipticArc(float x, float y, float rx, float ry, float x_axis_rotation, bool large_arc_flag, bool sweep_flag) {
            return ellipticArc(x, y, rx, ry, x_axis_rotation, large_arc_flag, sweep_flag, false);
        }

        /// <summary>
        /// Follows the SVG arc rules: an arc ending at the current point adds nothing, and a zero
        /// radius becomes a straight line. Negative radii are made positive.
        /// </summary>
        public FIbexGraphicsPath ellipticArc(float x, float y, float rx, float ry, float x_axis_rotation, bool large_arc_flag, bool sweep_flag, bool relative) {
            if (relative) {
                x += _x;
                y += _y;
            }
            if ((_x == x) && (_y == y)) {
                return this;
            }
            if ((rx == 0) || (ry == 0)) {
                return lineTo(x, y, MoveType.Absolute);
            }

            rx = (float)Math.Abs(rx);
            ry = (float)Math.Abs(ry);
            // The C# remainder keeps the sign, so -450 becomes -90 and 400 becomes 40.
            x_axis_rotation %= 360;

            m_parts.push_back(new GPEllipticArcTo(new SvgPoint(_x, _y), rx, ry, x_axis_rotation, large_arc_flag, sweep_flag, new SvgPoint(x, y)));
            _x = x;
            _y = y;
            return this;
        }

        public bool empty() {
            if (m_parts == null) {
                return true;
            }
            return m_parts.empty();
        }

        /// <summary>
        /// Appends the other path's parts in order; the current point and the curve state of this
        /// path do not change.
        /// </summary>
        public void append(FIbexGraphicsPath sub_path) {
            if (!sub_path.empty()) {
                m_parts.add_range(sub_path.getParts());
            }
        }

        /// <summary>
        /// Returns null for an empty path, an unknown position, or a part that does not implement
        /// IGetFinalPoint.
        /// </summary>
        public SvgPoint getMarkerPlacementPoint(ESVGMarkerPosition position) {

            if (empty()) {
                return null;
            }

            if (position == ESVGMarkerPosition.Start) {
                // first suitable point in parts
                GPPart part = m_parts.first();
                if (!(part is IGetFinalPoint)) {
                    return null;
                }
                return ((IGetFinalPoint)part).getFinalPoint();
            }
            else if (position == ESVGMarkerPosition.End) {
                // last suitable point in parts
                GPPart part = m_parts.last();
                // A path ending in a close marker finishes where it began, so the first part
                // supplies the end marker point.
                if (part is GPClosePath) {
                    part = m_parts.first();
                }
                if (!(part is IGetFinalPoint)) {
                    return null;
                }
                return ((IGetFinalPoint)part).getFinalPoint();
            }

            return null;
        }
    }
}
