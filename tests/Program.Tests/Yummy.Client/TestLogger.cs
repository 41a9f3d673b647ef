/*
 * Collects every logged message into Lines in arrival order, so tests can read what the code under
 * test logged. The format overloads go through string.Format, the exception overloads keep
 * ex.ToString(), and category and priority are dropped.
 */
using Yummy.Logging;

namespace Program.Tests;

/// <summary>
/// An ILoggerFacade for the 001 tests that keeps the lines it is given.
/// </summary>
sealed class TestLogger : ILoggerFacade
{
    public List<string> Lines { get; } = new();

    /// <summary>
    /// List&lt;T&gt; is not thread-safe, and log calls can arrive from concurrent tasks, so each
    /// add takes the list's lock.
    /// </summary>
    void Add(string line) { lock (Lines) Lines.Add(line); }

    /// <summary>
    /// The message is kept as given, without category or priority.
    /// </summary>
    public void Log(string message, Category category = Category.Info, Priority priority = Priority.None) => Add(message);
    public void Log(Category category, string format, params object[] args) => Add(string.Format(format, args));
    public void LogInfo(string format, params object[] args) => Add(string.Format(format, args));
    public void LogWarning(string format, params object[] args) => Add(string.Format(format, args));
    public void LogError(string format, params object[] args) => Add(string.Format(format, args));
    public void LogError(Exception ex) => Add(ex.ToString());
    public void Error(Exception ex) => Add(ex.ToString());
    public void Error(string format, params object[] args) => Add(string.Format(format, args));
    public void Warn(string format, params object[] args) => Add(string.Format(format, args));
    public void Info(string format, params object[] args) => Add(string.Format(format, args));
    public void Debug(string format, params object[] args) => Add(string.Format(format, args));
}
