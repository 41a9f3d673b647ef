namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// Describes one labour-host selector row.
    /// </summary>
    /// <param name="Code">The stable host code used by the query contract.</param>
    /// <param name="Name">The operator-facing host name.</param>
    public sealed record LabourReportHostOption(
        string Code,
        string Name)
    {
    }
}
