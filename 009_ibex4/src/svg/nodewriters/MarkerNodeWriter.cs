/*
 * Gives marker nodes no path, so WriteBody neither fills nor strokes them.
 */
using ibex4.renderer;
using ibex4.svg.nodes;
using ibex4.svg.paths;

namespace ibex4.svg.nodewriters
{
    internal class MarkerNodeWriter : FNodeWriter
    {




        public override FIbexGraphicsPath GetGraphicsPath(FRenderingContext rc, FSvgNode node) { return null; }

    }
}
