/*
 * Turns a sync error, given as an exception or as message text, into a SyncFailureKind, and tells
 * whether a kind counts as transient. For an exception, its own type is checked first and then its
 * inner exception, recursively; the lowercased message is pattern-matched only when the inner
 * chain yields None or Unknown. None comes back only for a null exception, because message
 * matching never returns it.
 */
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Yummy.Client.Sync;

public static class SyncFailureClassifier
{
    public static SyncFailureKind Classify(Exception? exception)
    {
        if (exception == null)
            return SyncFailureKind.None;

        // Any TaskCanceledException counts as Timeout, including one raised by an explicit
        // cancellation rather than an elapsed timer.
        if (exception is TaskCanceledException || exception is TimeoutException)
            return SyncFailureKind.Timeout;

        if (exception is SocketException socketException)
            return ClassifySocket(socketException.SocketErrorCode, socketException.NativeErrorCode);

        if (exception is HttpRequestException requestException)
        {
            // An HttpRequestException with no inner exception gets None here, so its message
            // decides. For example, 'Response status code does not indicate success: 500' yields
            // Server.
            var inner = Classify(requestException.InnerException);
            return inner == SyncFailureKind.None || inner == SyncFailureKind.Unknown
                ? Classify(requestException.Message)
                : inner;
        }

        // Other exception types take their inner exception's kind. For example, a wrapper around a
        // SocketException with native code 10060 yields TransientNetwork.
        var innerKind = Classify(exception.InnerException);
        return innerKind == SyncFailureKind.None || innerKind == SyncFailureKind.Unknown
            ? Classify(exception.Message)
            : innerKind;
    }

    public static SyncFailureKind Classify(String? message)
    {
        if (String.IsNullOrWhiteSpace(message))
            return SyncFailureKind.Unknown;

        String m = message.ToLowerInvariant();

        if (m.Contains("socketexception (10060)")
            || m.Contains("socket error 10060")
            || m.Contains("nativeerrorcode=10060")
            || m.Contains("a connection attempt failed because the connected party did not properly respond")
            || m.Contains("connected host has failed to respond")
            || m.Contains("actively refused")
            || m.Contains("no such host is known")
            || m.Contains("name or service not known"))
        {
            return SyncFailureKind.TransientNetwork;
        }

        // Timeout patterns are tested after the network ones but before the server ones, so '504
        // (Gateway Timeout)' yields Timeout, not Server.
        if (m.Contains("timed out")
            || m.Contains("timeout")
            || m.Contains("task was canceled")
            || m.Contains("operation was canceled"))
        {
            return SyncFailureKind.Timeout;
        }

        if (m.Contains("http error")
            || m.Contains("response status code does not indicate success")
            || m.Contains("internal server error")
            || m.Contains("bad gateway")
            || m.Contains("service unavailable")
            || m.Contains("gateway timeout"))
        {
            return SyncFailureKind.Server;
        }

        return SyncFailureKind.Unknown;
    }

    public static Boolean IsTransient(SyncFailureKind kind)
    {
        return kind == SyncFailureKind.TransientNetwork || kind == SyncFailureKind.Timeout;
    }

    private static SyncFailureKind ClassifySocket(SocketError socketError, int nativeErrorCode)
    {
        // Native code 10060 matches whatever SocketErrorCode holds. Any other socket error is
        // Unknown, and the message of a SocketException is never consulted.
        if (nativeErrorCode == 10060
            || socketError == SocketError.TimedOut
            || socketError == SocketError.HostNotFound
            || socketError == SocketError.NetworkUnreachable
            || socketError == SocketError.HostUnreachable
            || socketError == SocketError.ConnectionRefused
            || socketError == SocketError.ConnectionReset)
        {
            return SyncFailureKind.TransientNetwork;
        }

        return SyncFailureKind.Unknown;
    }
}
