namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// The labour reports, one for each labour report artifact.
    /// </summary>
    public enum LabourReportKind
    {
        LabourHireInvoiceBreakdown,
        HostLabourCosts,
        HostLabourReconciliation,
        HostLabourReconciliationDetail,
    }
}
