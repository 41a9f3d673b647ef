/*
 * Every method body here is empty, so messages, format arguments and exceptions passed in are
 * dropped unread and nothing is formatted or stored.
 */
namespace Yummy.Logging;

/// <summary>
/// A logger that writes nowhere, for when no log has been set up.
/// </summary>
public class EmptyLogger : ILoggerFacade
{
    public void Log(string message, Category category = Category.Info, Priority priority = Priority.None) { }
    public void Log(Category category, string format, params object[] args) { }
    public void LogInfo(string format, params object[] args) { }
    public void LogWarning(string format, params object[] args) { }
    public void LogError(string format, params object[] args) { }
    /// <summary>
    /// The exception is neither rethrown nor inspected, so errors sent only to this logger leave no
    /// trace.
    /// </summary>
    public void LogError(Exception ex) { }
    public void Error(Exception ex) { }
    public void Error(string format, params object[] args) { }
    public void Warn(string format, params object[] args) { }
    public void Info(string format, params object[] args) { }
    public void Debug(string format, params object[] args) { }
}
