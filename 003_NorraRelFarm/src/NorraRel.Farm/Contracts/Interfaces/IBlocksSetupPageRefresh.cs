
namespace NorraRel.Farm.Contracts;

public interface IBlocksSetupPageRefresh
{
    event Action? RefreshRequested;
}
