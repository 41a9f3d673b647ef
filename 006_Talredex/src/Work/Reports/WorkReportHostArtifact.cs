namespace Talredex.Work.Reports;

/// <summary>
/// Carries one versioned tabular report together with its delivery metadata.
/// </summary>
/// <param name="ArtifactVersion">Identifies the report fixed schema version.</param>
/// <param name="MediaType">Specifies the media type of the report content.</param>
/// <param name="FileName">Names the downloadable report file.</param>
/// <param name="RowCount">Records how many data rows the tabular body contains.</param>
/// <param name="Content">Contains the report body bytes.</param>
public sealed record WorkReportHostArtifact(
    string ArtifactVersion,
    string MediaType,
    string FileName,
    int RowCount,
    byte[] Content);
