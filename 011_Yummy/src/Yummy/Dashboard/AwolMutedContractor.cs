namespace Yummy.Dashboard;

/// <summary>
/// A contractor-wide mute (all employees of a PHR).
/// Optionally carries its <see cref="SourceOrgCode"/> (TalreDex OrgCode / trust name) so a
/// source-scoped mute only hides that contractor from matching reports, not from reports
/// of the same PHR arriving from another trust.
/// </summary>
public sealed record AwolMutedContractor(int ContractorId, string? SourceOrgCode, bool IsSourceScoped = true)
{
    /// <summary>Source normalized the same way as rule and detail-row sources.</summary>
    public string? NormalizedSourceOrgCode => AwolSource.NormalizeOrgCode(SourceOrgCode);

    /// <summary>Mapped region of the mute.</summary>
    public string? Region { get; init; }

    /// <summary>True when the mute is limited to its <see cref="Region"/>.</summary>
    public bool IsRegionScoped { get; init; }

    /// <summary>The mute's mapped region, normalized like every other mapped region.</summary>
    public string? NormalizedRegion => AwolSource.NormalizeRegion(Region);
}
