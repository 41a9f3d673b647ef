using System.Text.Json.Serialization;
using ProtoBuf;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Records when the first working day of an employment is moved.
/// </summary>
/// <param name="Id">The event identifier.</param>
/// <param name="EmployeeId">The employee whose employment start date changed.</param>
/// <param name="OldStartDate">The previous employment start date.</param>
/// <param name="NewStartDate">The new employment start date.</param>
/// <param name="ContractorId">The contractor workspace that owns the payroll effect.</param>
public record EmploymentStartDateChangedEvent(
	Guid Id,
	int EmployeeId,
	DateTime OldStartDate,
	DateTime NewStartDate,
	int ContractorId,
	int EventStream = 10) : IYummyEvent
{
	/// <inheritdoc/>
	public IEnvelope Envelop(string orgCode, string username, string stationName) =>
		Envelope<EmploymentStartDateChangedEvent>.Create(this, orgCode, username, stationName, null);
}
