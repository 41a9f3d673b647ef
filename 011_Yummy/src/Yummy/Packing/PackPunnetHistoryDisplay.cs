/*
 * Turns packer performance data into display rows, one per event, copying the packer's identity
 * onto each row and looking up an inner variant name from the units. The list overload runs the
 * single-packer overload per packer and materializes the result with ToList.
 */
using Yummy.Performance;

namespace Yummy.Packing;

public record PackPunnetHistoryDisplay(
	int RecordId,
	DateTime PackedAt,
	int EmployeeId,
	string EmployeeName,
	int ContractorId,
	string? ContractorName,
	string StationName,
	string UnitName,
	string UnitDetail,
	decimal KgsPacked,
	decimal InnerCount,
	string? InnerName,
	string IssueType)
{
	public static IEnumerable<PackPunnetHistoryDisplay> FromPerformance(IEnumerable<PerfPacker> pickers, IEnumerable<ISessionStatsUnit> units) =>
		pickers.SelectMany(p => FromPerformance(p, units)).ToList();

	public static IEnumerable<PackPunnetHistoryDisplay> FromPerformance(PerfPacker packer, IEnumerable<ISessionStatsUnit> units) =>
		packer.Events.Select(e =>
		{
			// The first unit whose name matches wins; no match leaves InnerName null.
			var innerName = units.FirstOrDefault(u => u.UnitName == e.UnitName)?.InnerVariantName;
			// IsIssue is tested first, and "issue" is also the fallback when no flag is set.
			var issueType = e.IsIssue ? "issue" : e.IsOpen ? "open" : e.IsClose ? "close" : "issue";
			return new PackPunnetHistoryDisplay(
				RecordId: e.RecordId,
				PackedAt: e.RecordedAt,
				EmployeeId: packer.EmployeeId,
				EmployeeName: packer.EmployeeName,
				ContractorId: packer.ContractorId,
				ContractorName: packer.EmployerName,
				StationName: e.StationName,
				UnitName: e.UnitName,
				UnitDetail: e.UnitDetail,
				KgsPacked: e.KgsPacked,
				InnerCount: e.InnerCount,
				InnerName: innerName,
				IssueType: issueType);
		});
}
