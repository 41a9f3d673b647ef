using System.Text.Json.Serialization;

namespace Yummy.Work.Reporting;

/// <summary>A session difference together with its certification disposition and explanation.</summary>
public sealed record RecordedWorkCertificationDifference(
	RecordedWorkSessionDifference Difference,
	RecordedWorkCertificationDifferenceDisposition Disposition,
	string Explanation
);
