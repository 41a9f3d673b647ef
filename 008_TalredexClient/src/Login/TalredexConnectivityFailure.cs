/*
 * Judges from an error message's text whether a failure came from the network, using
 * case-insensitive substring matches against common socket, DNS, timeout and cancellation phrases.
 * It also supplies a fixed message for the user at startup.
 */
namespace Talredex.Client.Login;

public static class TalredexConnectivityFailure
{
  public static bool IsLikelyConnectivityFailure(string? message)
  {
    // Null, empty or whitespace text never counts as a connectivity failure.
    if (string.IsNullOrWhiteSpace(message))
      return false;

    return Contains(message, "HTTP ERROR")
      || Contains(message, "connection attempt failed")
      || Contains(message, "connected host failed to respond")
      || Contains(message, "actively refused")
      || Contains(message, "connection refused")
      || Contains(message, "no such host")
      || Contains(message, "name resolution")
      || Contains(message, "nodename nor servname")
      || Contains(message, "network is unreachable")
      || Contains(message, "unable to connect")
      || Contains(message, "operation timed out")
      || Contains(message, "request timed out")
      || Contains(message, "task was canceled")
      || Contains(message, "The request was canceled due to the configured HttpClient.Timeout");
  }

  public static string BuildStartupMessage(string? detail) =>
    "Could not reach Talredex. Check your internet connection and try again.";

  /// <summary>
  /// The match uses OrdinalIgnoreCase, so "No Such Host" matches "no such host" without culture
  /// rules.
  /// </summary>
  private static bool Contains(string message, string value) =>
    message.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
}
