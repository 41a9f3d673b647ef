using System;

namespace ibex4.svg
{
    /// <summary>
    /// Walks an Arc2D as path segments: a move to its start point, then one cubic Bezier for each
    /// quarter turn or part of one, then for chord and pie arcs the closing segments. Angles are
    /// in degrees, counter-clockwise as drawn with y pointing up, so they are negated for the
    /// y-down page.
    /// </summary>
    internal class ArcIterator
    {
        public const int SEG_MOVETO = 0;
        public const int SEG_CUBICTO = 2;
        public const int SEG_CLOSE = 4;
        public const int SEG_LINETO = 5;

        private double _cx, _cy, _w, _h;
        private double _angleStart;
        private double _increment;
        private double _cv;
        private int _arcSegs;
        private int _lineSegs;
        private int _index;

        public ArcIterator(Arc2D a)
        {
            _w = a.width / 2.0;
            _h = a.height / 2.0;
            _cx = a.x + _w;
            _cy = a.y + _h;
            _angleStart = -a.angle_start_degrees * Math.PI / 180.0;
            double ext = -a.angle_extent_degrees;
            if (ext >= 360.0 || ext <= -360.0)
            {
                _arcSegs = 4;
                _increment = ext < 0 ? -Math.PI / 2.0 : Math.PI / 2.0;
            }
            else
            {
                _arcSegs = (int)Math.Ceiling(Math.Abs(ext) / 90.0);
                _increment = _arcSegs == 0 ? 0 : (ext / _arcSegs) * Math.PI / 180.0;
            }
            // Control points sit 4/3 tan(t/4) of the radius along the tangents, the usual cubic
            // approximation of an arc of t radians.
            _cv = 4.0 / 3.0 * Math.Tan(_increment / 4.0);
            if (_cv == 0)
            {
                _arcSegs = 0;
            }
            _lineSegs = a.type == arc_types.chord ? 1 : a.type == arc_types.pie ? 2 : 0;
            if (_w < 0 || _h < 0)
            {
                _arcSegs = _lineSegs = -1;
            }
        }

        public bool isDone()
        {
            return _index > _arcSegs + _lineSegs;
        }

        public void next()
        {
            _index++;
        }

        /// <summary>
        /// Fills coords with the current segment's points (one for a move or line, three for a
        /// cubic) and returns its SEG_ code.
        /// </summary>
        public int currentSegment(float[] coords)
        {
            double angle = _angleStart;
            if (_index == 0)
            {
                coords[0] = (float)(_cx + Math.Cos(angle) * _w);
                coords[1] = (float)(_cy + Math.Sin(angle) * _h);
                return SEG_MOVETO;
            }
            if (_index > _arcSegs)
            {
                if (_index == _arcSegs + _lineSegs)
                {
                    return SEG_CLOSE;
                }
                coords[0] = (float)_cx;
                coords[1] = (float)_cy;
                return SEG_LINETO;
            }
            angle += _increment * (_index - 1);
            double relx = Math.Cos(angle);
            double rely = Math.Sin(angle);
            coords[0] = (float)(_cx + (relx - _cv * rely) * _w);
            coords[1] = (float)(_cy + (rely + _cv * relx) * _h);
            angle += _increment;
            relx = Math.Cos(angle);
            rely = Math.Sin(angle);
            coords[2] = (float)(_cx + (relx + _cv * rely) * _w);
            coords[3] = (float)(_cy + (rely - _cv * relx) * _h);
            coords[4] = (float)(_cx + relx * _w);
            coords[5] = (float)(_cy + rely * _h);
            return SEG_CUBICTO;
        }
    }
}
