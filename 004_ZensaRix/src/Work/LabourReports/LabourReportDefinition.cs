using Yummy.Work.Reporting;

namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// Describes one reconciliation report the operator can choose in the labour reports view.
    /// </summary>
    /// <param name="Kind">The labour report identity.</param>
    /// <param name="Title">The operator-facing title.</param>
    /// <param name="Explanation">The short business explanation shown beside the title.</param>
    /// <param name="ArtifactKind">The durable artifact identity created by this report.</param>
    public sealed record LabourReportDefinition(
        LabourReportKind Kind,
        string Title,
        string Explanation,
        RecordedWorkReportArtifactId ArtifactKind)
    {
    }
}
