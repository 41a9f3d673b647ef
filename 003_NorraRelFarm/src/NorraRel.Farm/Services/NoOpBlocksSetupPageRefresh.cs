/*
 * Exposes the refresh event but discards every subscription, so it never fires.
 */
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

internal sealed class NoOpBlocksSetupPageRefresh : IBlocksSetupPageRefresh
{
    public event Action? RefreshRequested
    {
        add { }
        remove { }
    }
}
