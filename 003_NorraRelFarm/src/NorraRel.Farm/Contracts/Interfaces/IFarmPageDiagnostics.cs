
namespace NorraRel.Farm.Contracts;

public interface IFarmPageDiagnostics
{
    void Info(string message, params object[] args);

    void Warn(string message, params object[] args);

    void Error(Exception exception, string message, params object[] args);
}
