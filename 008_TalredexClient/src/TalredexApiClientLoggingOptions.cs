/*
 * Switches for API client request logging, with a 1000 ms slow-request threshold and every kind of
 * logging on by default.
 */
namespace Talredex.Client;

public class TalredexApiClientLoggingOptions
{
    public int SlowRequestThresholdMilliseconds { get; set; } = 1000;

    public bool LogRequestStart { get; set; } = true;

    public bool LogSuccessfulRequests { get; set; } = true;

    public bool LogSlowRequests { get; set; } = true;
}
