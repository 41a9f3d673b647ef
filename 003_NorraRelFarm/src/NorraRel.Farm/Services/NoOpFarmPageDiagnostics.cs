/*
 * Discards every diagnostic call, so page code can log info, warnings and errors with no sink
 * configured.
 */
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class NoOpFarmPageDiagnostics : IFarmPageDiagnostics
{
    public void Info(string message, params object[] args)
    {
    }

    public void Warn(string message, params object[] args)
    {
    }

    public void Error(Exception exception, string message, params object[] args)
    {
    }
}
