/*
 * Describes a contribution file whose lines each carry contribution amounts, summed into per-line
 * and whole-file totals. It also holds a helper that tidies USI text and per-line validation
 * results, where any Error-severity issue blocks the line.
 */
namespace Talredex.Super.Saff;

public record SaffContribution(
	DateOnly? PayPeriodStartDate,
	DateOnly? PayPeriodEndDate,
	decimal? SuperGuaranteeAmount,
	decimal? AwardOrProductivityAmount = null,
	decimal? PersonalContributionsAmount = null,
	decimal? SalarySacrificedAmount = null,
	decimal? VoluntaryAmount = null,
	decimal? SpouseContributionsAmount = null,
	decimal? ChildContributionsAmount = null,
	decimal? OtherThirdPartyContributionsAmount = null)
{
	/// <summary>
	/// Each null amount counts as zero, so a contribution with no amounts totals 0m.
	/// </summary>
	public decimal Total =>
		SuperGuaranteeAmount.GetValueOrDefault() +
		AwardOrProductivityAmount.GetValueOrDefault() +
		PersonalContributionsAmount.GetValueOrDefault() +
		SalarySacrificedAmount.GetValueOrDefault() +
		VoluntaryAmount.GetValueOrDefault() +
		SpouseContributionsAmount.GetValueOrDefault() +
		ChildContributionsAmount.GetValueOrDefault() +
		OtherThirdPartyContributionsAmount.GetValueOrDefault();

	/// <summary>
	/// Tells "nothing supplied" apart from an explicit zero: a single amount of 0m makes this true
	/// while Total stays 0.
	/// </summary>
	public bool HasAnyAmount =>
		SuperGuaranteeAmount is not null ||
		AwardOrProductivityAmount is not null ||
		PersonalContributionsAmount is not null ||
		SalarySacrificedAmount is not null ||
		VoluntaryAmount is not null ||
		SpouseContributionsAmount is not null ||
		ChildContributionsAmount is not null ||
		OtherThirdPartyContributionsAmount is not null;
}

public record SaffContributionLine(
	SaffSender Sender,
	SaffPayer Payer,
	SaffFund Fund,
	SaffEmployer Employer,
	SaffEmployee Employee,
	SaffContribution Contribution);

public record SaffContributionFile(
	SaffFileHeader Header,
	IReadOnlyList<SaffContributionLine> Lines)
{
	/// <summary>
	/// Adds every line's Total; an empty file totals 0.
	/// </summary>
	public decimal ContributionTotal => Lines.Sum(line => line.Contribution.Total);
}

public static class SaffNormalize
{
	public static string? Usi(string? usi)
	{
		if (string.IsNullOrWhiteSpace(usi))
			return null;

		// Removes whitespace anywhere in the value, so " ab 12 " becomes "AB12" after
		// upper-casing.
		var normalized = new string(usi.Where(c => !char.IsWhiteSpace(c)).ToArray());
		return normalized.Length == 0 ? null : normalized.ToUpperInvariant();
	}
}

public record SaffValidationIssue(
	SaffValidationSeverity Severity,
	PaydaySuperBlockReason? BlockReason,
	string Message);

public record SaffLineValidationResult(
	int LineNumber,
	IReadOnlyList<SaffValidationIssue> Issues)
{
	/// <summary>
	/// Only Error severity blocks; issues of other severities never block, even when they carry a
	/// BlockReason.
	/// </summary>
	public bool IsBlocked => Issues.Any(issue => issue.Severity == SaffValidationSeverity.Error);
}
