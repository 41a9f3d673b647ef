/*
 * Declares read-only review guidance as a code and a message. It also declares the context that
 * identifies one observed recorded-work source by organisation, period, source name and versions.
 * Validate checks that context and throws InvalidOperationException at the first rule that fails.
 */
namespace Yummy.Work.Reporting;

/// <summary>Read-only review guidance.</summary>
public sealed record RecordedWorkFactReview(RecordedWorkFactReviewCode Code, string Message);

/// <summary>Identifies one observed recorded-work source and service version.</summary>
public sealed record RecordedWorkFactContext(
    string OrgCode,
    DateTime PeriodStart,
    DateTime PeriodEnd,
    string SourceName,
    string ProjectionVersion,
    string PayableHoursPolicyVersion,
    DateTimeOffset ObservedAt)
{
    /// <summary>
    /// Whitespace-only strings count as missing. The period check compares dates only, so an end
    /// earlier on the same day as the start still passes.
    /// </summary>
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(OrgCode))
            throw new InvalidOperationException("An organisation code is required.");
        if (PeriodEnd.Date < PeriodStart.Date)
            throw new InvalidOperationException("Recorded-work period end cannot precede its start.");
        if (string.IsNullOrWhiteSpace(SourceName) || string.IsNullOrWhiteSpace(ProjectionVersion))
            throw new InvalidOperationException("Recorded-work source and projection versions are required.");
        if (string.IsNullOrWhiteSpace(PayableHoursPolicyVersion))
            throw new InvalidOperationException("A payable-hours policy version is required.");
    }
}
