/*
 * Classifies the outcome of a network call, from success to several kinds of failure.
 */
namespace Talredex.Client;
public enum NetworkStatusCode
{
    Unknown,
    Good,
    NetworkError,
    ServerError,
    Unauthorised,
    Timeout,
    BadTime
}
