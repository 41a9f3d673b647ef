namespace NorraRel.Work.Services;

/// <summary>
/// How the host activity page loads: live, or from cached snapshots that it polls until the read
/// model settles, within these delays.
/// </summary>
public sealed class HostActivityPageSettings
{
    public bool UseCachedSnapshots { get; init; }
    public TimeSpan DefaultPollDelay { get; init; } = TimeSpan.FromSeconds(5);
    public TimeSpan MinimumPollDelay { get; init; } = TimeSpan.FromSeconds(2);
    public TimeSpan MaximumPollDelay { get; init; } = TimeSpan.FromSeconds(30);
}
