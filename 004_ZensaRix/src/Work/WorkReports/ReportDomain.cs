namespace ZensaRix.Work.WorkReports
{
    /// <summary>
    /// The pay items a work report covers: all, hourly, or piece pay for picking, packing or other
    /// piecework.
    /// </summary>
    public enum ReportDomain
    {
        Totals,
        Hourly,
        Picking,
        Packing,
        Piecework,
    }
}
