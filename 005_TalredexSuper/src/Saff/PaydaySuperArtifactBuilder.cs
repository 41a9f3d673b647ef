/*
 * Builds a payday super contribution upload from planned run lines. It keeps the included lines
 * that carry a SAFF line and wraps them with a header into a contribution file. The file is
 * validated, then written to text. The text is packaged with its SHA-256 hash, per-employee line
 * links and totals. An empty selection or a failed validation returns a failure instead.
 */
using System.Security.Cryptography;
using System.Text;

namespace Talredex.Super.Saff;

public record PaydaySuperArtifactDocument(
    Guid ArtifactGuid,
    PaydaySuperArtifactType ArtifactType,
    PaydaySuperArtifactFormat Format,
    PaydaySuperArtifactPurpose Purpose,
    string FileName,
    string ContentHash,
    string Payload,
    int IncludedLineCount,
    decimal IncludedTotal,
    IReadOnlyList<PaydaySuperArtifactLineLink> Links);

public static class SaffArtifactBuilder
{
    public static Result<PaydaySuperArtifactDocument> BuildContributionFile(
        Guid artifactGuid,
        Guid runGuid,
        int artifactSequence,
        string version,
        bool negativesSupported,
        IReadOnlyList<PaydaySuperRunLinePlan> lines)
    {
        var included = lines
            .Where(line => line.Status == PaydaySuperLineStatus.Included && line.SaffLine != null)
            .ToList();

        // Lines that are not Included, or that lack a SAFF line, were dropped above, so an
        // all-excluded run fails here before any header is built.
        if (included.Count == 0)
            return Result.Fail<PaydaySuperArtifactDocument>("Run has no included lines to export");

        var header = new SaffFileHeader(version, negativesSupported, BuildFileId(runGuid, artifactSequence));
        var file = new SaffContributionFile(header, included.Select(line => line.SaffLine!).ToList());
        var fileValidation = SaffValidator.Validate(file);

        if (!fileValidation.CanExport)
        {
            // File-level issues are searched before line issues, so this reports the first
            // error-severity issue in that order. "unknown error" covers a failing result with no
            // error issue.
            var first = fileValidation.FileIssues
                .Concat(fileValidation.LineResults.SelectMany(result => result.Issues))
                .FirstOrDefault(issue => issue.Severity == SaffValidationSeverity.Error);
            return Result.Fail<PaydaySuperArtifactDocument>("Assembled SAFF file failed validation: " + (first?.Message ?? "unknown error"));
        }

        var payload = SaffWriter.Write(file);
        var links = included
            .Select((line, index) => new PaydaySuperArtifactLineLink(line.EmployeeId, index + 1, line.TotalContributionAmount))
            .ToList();

        return Result.Succeed(new PaydaySuperArtifactDocument(
            artifactGuid,
            PaydaySuperArtifactType.ContributionUpload,
            PaydaySuperArtifactFormat.Saff,
            PaydaySuperArtifactPurpose.Submission,
            "paydaysuper-" + header.FileId + ".saff",
            Hash(payload),
            payload,
            included.Count,
            included.Sum(line => line.TotalContributionAmount),
            links), "ok");
    }

    /// <summary>
    /// The prefix is the first 12 hex characters of the hyphen-free GUID, and the sequence is
    /// clamped to two digits. For example, 7 becomes "07", 150 becomes "99" and -3 becomes "00".
    /// </summary>
    public static string BuildFileId(Guid runGuid, int artifactSequence)
    {
        var prefix = runGuid.ToString("N")[..12];
        var seq = Math.Clamp(artifactSequence, 0, 99).ToString("D2");
        return prefix + "-" + seq;
    }

    private static string Hash(string payload)
    {
        // The hash is the uppercase hex form of SHA-256 over the payload's UTF-8 bytes, which is
        // 64 characters.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(payload));
        return Convert.ToHexString(bytes);
    }
}
