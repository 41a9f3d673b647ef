/*
 * Adapts the farm page diagnostics contract onto the shared logger, mapping each level directly
 * and appending the exception's text to error messages.
 */
namespace ZensaRix.Blazor {
public sealed class FmsFarmPageDiagnostics(Yummy.Logging.ILoggerFacade logger) : NorraRel.Farm.Contracts.IFarmPageDiagnostics {
 public void Info(string message, params object[] args){ logger.LogInfo(message,args); }
 public void Warn(string message, params object[] args){ logger.LogWarning(message,args); }
 public void Error(Exception exception,string message,params object[] args){ logger.LogError(message+" "+exception,args); }
}
}
