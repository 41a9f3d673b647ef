/*
 * Records that STP was enabled for an employer. It carries the employer id, ABN, employer name and
 * trading name as given to EnableEmployerSTPCommand, and Envelop wraps it with the org code,
 * username and station name.
 */
using Yummy.Types;

namespace Yummy.Contractors;

public class EmployerSTPEnabledEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly int employerId;
    private readonly string abn;
    private readonly string employerName;
    private readonly string tradingName;

    public EmployerSTPEnabledEvent(Guid id, int employerId, string abn, string employerName, string tradingName)
    {
        this.id = id;
        this.employerId = employerId;
        this.abn = abn;
        this.employerName = employerName;
        this.tradingName = tradingName;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<EmployerSTPEnabledEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public int EmployerId => employerId;

    public string ABN => abn;

    public string EmployerName => employerName;

    public string TradingName => tradingName;

    /// <summary>
    /// The same stream value as the contractor commands and events.
    /// </summary>
    public int EventStream => 20;
}
