/*
 * Pairs a network status with a message; only Good counts as ok, and NetworkError or the default
 * status count as offline.
 */
namespace Talredex.Client;

public record NetworkStateMessage(NetworkStatusCode Status, string Message)
{
    public bool IsOk() => Status == NetworkStatusCode.Good;

    public bool IsOnline() => Status != NetworkStatusCode.NetworkError && Status != default;
}
