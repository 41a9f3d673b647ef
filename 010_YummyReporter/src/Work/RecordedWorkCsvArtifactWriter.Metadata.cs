using System.Globalization;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

internal static partial class RecordedWorkCsvArtifactWriter
{
    /// <summary>
    /// The "#" records that open a recorded-work artifact, before its header row: the artifact and
    /// contract versions, the organisation, the period and the lens of the request.
    /// </summary>
    public static async Task WriteMetadata(TextWriter writer, RecordedWorkReportResult result, string artifactVersion, CancellationToken cancellationToken)
    {
        await WriteRecord(writer, cancellationToken, "#artifact", artifactVersion);
        await WriteRecord(writer, cancellationToken, "#contract", result.ContractVersion);
        await WriteRecord(writer, cancellationToken, "#org", result.Request.Scope.OrgCode);
        await WriteRecord(writer, cancellationToken, "#period_start", Date(result.Request.Scope.PeriodStart));
        await WriteRecord(writer, cancellationToken, "#period_end", Date(result.Request.Scope.PeriodEnd));
        await WriteRecord(writer, cancellationToken, "#lens", result.Request.Lens.ToString());
    }
}
