using System;

namespace Talredex.Worker
{
    /// <summary>
    /// Passport/scan domain carrier row.
    /// </summary>
    public record WorkerPassport(
        Guid PassportGuid,
        long PassportId,
        long? WorkerId,
        string ScanResult,
        string CountryCode,
        string Surname,
        string GivenNames,
        string Sex,
        DateTime? DateOfBirth,
        string PassportNumber,
        DateTime? DateOfExpiry,
        DateTimeOffset? CreatedAt,
        string Creator,
        string OrgCodeUploader);
}
