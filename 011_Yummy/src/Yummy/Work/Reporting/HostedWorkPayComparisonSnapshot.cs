/*
 * Holds host-side and home-side employee pay profiles and base-rate profiles as of one effective
 * date, in separate lists.
 */
namespace Yummy.Work.Reporting;

public sealed record HostedWorkPayComparisonSnapshot(
	DateTime EffectiveDate,
	IReadOnlyList<HostedWorkEmployeePayProfile> HostEmployees,
	IReadOnlyList<HostedWorkEmployeePayProfile> HomeEmployees,
	IReadOnlyList<HostedWorkBaseRateProfile> HostBaseRates,
	IReadOnlyList<HostedWorkBaseRateProfile> HomeBaseRates);
