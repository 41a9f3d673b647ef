/*
 * Short-named extension methods that forward to the ILogger level methods, passing the format
 * string and arguments through as a message template.
 */
using Microsoft.Extensions.Logging;

namespace Talredex.Logging;

public static class LoggerExtensions
{
    public static void Error(this ILogger log, Exception ex)
    {
        // Logs the exception alone at error level, with a null message template.
        log.LogError(ex, null);
    }

    public static void Error(this ILogger log, string format, params object[] args)
    {
        log.LogError(format, args);
    }

    public static void Warn(this ILogger log, string format, params object[] args)
    {
        log.LogWarning(format, args);
    }

    public static void Info(this ILogger log, string format, params object[] args)
    {
        log.LogInformation(format, args);
    }

    public static void Debug(this ILogger log, string format, params object[] args)
    {
        log.LogDebug(format, args);
    }
}
