/*
 * Declares a hook that takes the rendering context and runs before child blocks are positioned.
 */
using ibex4.renderer;

namespace ibex4.interfaces
{
    internal interface IBeforePostioningChildBlocks
    {
        void beforePositioningChildBlocks(FRenderingContext pc);
    }
}
