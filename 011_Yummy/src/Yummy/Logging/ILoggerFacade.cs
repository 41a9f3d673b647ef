/*
 * Declares a logging facade with overlapping entry points. One takes a message with a Category and
 * Priority, defaulting to Info and None. Others take a format string per level. There are also two
 * exception overloads, LogError and Error.
 */
namespace Yummy.Logging;

public interface ILoggerFacade
{
    void Log(string message, Category category = Category.Info, Priority priority = Priority.None);
    void Log(Category category, string format, params object[] args);
    void LogInfo(string format, params object[] args);
    void LogWarning(string format, params object[] args);
    void LogError(string format, params object[] args);
    void LogError(Exception ex);
    void Error(Exception ex);
    void Error(string format, params object[] args);
    void Warn(string format, params object[] args);
    void Info(string format, params object[] args);
    void Debug(string format, params object[] args);
}
