/*
 * Operation carrying an id and an employee summary, read-only from the constructor parameters;
 * Envelop wraps it without an extra id.
 */
using Yummy.Types;
namespace Yummy.Employees;

public class NotifySummaryChangedOperation(
    Guid id, 
    EmployeeSummary summary) : IYummyOperation
{
    public Guid Id => id;
    public EmployeeSummary Summary => summary;

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<NotifySummaryChangedOperation>.Create(this, orgCode, username, stationName);
}
