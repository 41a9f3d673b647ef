namespace Yummy.Work.Reporting;

/// <summary>
/// Members start at 1, so a default or uninitialized value of zero matches no named member.
/// </summary>
public enum WorkReportMeasureAvailability
{
	/// <summary>Not present in current exact source details.</summary>
	Unavailable = 1,
	/// <summary>Some contributors are present, others are absent.</summary>
	Partial,
	/// <summary>Every required contributor is present.</summary>
	Available,
	/// <summary>The measure is not used by the selected profile/measure-set.</summary>
	NotApplicable
}
