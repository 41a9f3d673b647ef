/*
 * Holds an anchor's format number and its x and y coordinates.
 */
namespace ibex4.fonts
{
    internal class AnchorTable
    {
        public int AnchorFormat;
        public int XCoordinate;
        public int YCoordinate;
    }
}
