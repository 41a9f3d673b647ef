/*
 * Shared marker type for solid and gradient brushes; it declares no members.
 */
namespace ibex4.svg.brushes {

    internal interface IIbexBrush {
    }
}
