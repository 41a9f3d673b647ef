/*
 * A single-colour brush: it keeps the source node, the resolved colour, the opacity BrushFactory
 * worked out and the node's fill-opacity as a separate value. One constructor takes a ready
 * colour; the other parses a colour string through ColorFactory.make.
 */
using ibex4.color;
using ibex4.svg.nodes;

namespace ibex4.svg.brushes
{

    internal class IbexSolidBrush : IIbexBrush {

        protected FOColour _color;

        protected FSvgNode _node;

        protected float _opacity;

        protected float _fill_opacity;

        public IbexSolidBrush(FSvgNode node, FOColour color, float opacity, float fill_opacity) {
            _color = color;
            _node = node;
            _opacity = opacity;
            _fill_opacity = fill_opacity;
        }

        public IbexSolidBrush(FSvgNode node, string color, float opacity, float fill_opacity) {
            _color = ColorFactory.make(color);
            _node = node;
            _fill_opacity = fill_opacity;
            _opacity = opacity;
        }

        public float getOpacity() {
            return _opacity;
        }

        public float getFillOpacity() {
            return _fill_opacity;
        }

        public FOColour getColor() {
            return _color;
        }
    }
}
