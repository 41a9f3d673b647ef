/*
 * Overrides nothing, so plain text gets every PlacerBehaviour default answer.
 */
namespace ibex4.layout
{
    internal class PCDATAPlacerBehaviour : PlacerBehaviour
    {
    }
}
