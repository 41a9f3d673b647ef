namespace Yummy.Work.Reporting;

/// <summary>
/// Selects how a recorded-work diagnostic may use its rate evidence. Presence
/// of a rate on the current unit does not automatically establish equivalence
/// for the selected use.
/// </summary>
public sealed record RecordedWorkRateUsePolicy(
    bool PresetsSupportInternalEstimate,
    bool SessionApprovedRatesSupportPayrollCompatibility)
{
    /// <summary>No monetary use; names and counts only.</summary>
    public static RecordedWorkRateUsePolicy DescribeOnly { get; } = new(false, false);
    /// <summary>
    /// Allows preset rates for an internal estimate but never payroll compatibility, since the
    /// second flag is false; DescribeOnly keeps both flags false.
    /// </summary>
    public static RecordedWorkRateUsePolicy InternalPresetEstimate { get; } = new(true, false);
}
