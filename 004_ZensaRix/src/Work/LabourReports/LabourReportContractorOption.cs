namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// Presents one selectable contractor in the labour reports selector.
    /// </summary>
    /// <param name="Id">The selected contractor identity, or null for all contractors.</param>
    /// <param name="Name">The operator-facing contractor name.</param>
    public sealed record LabourReportContractorOption(
        int? Id,
        string Name)
    {
    }
}
