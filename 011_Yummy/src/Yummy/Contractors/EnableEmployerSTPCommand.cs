/*
 * Carries a request to enable STP for an employer, with its id, ABN, employer name and trading
 * name. Accept copies all five values unchanged into an EmployerSTPEnabledEvent, and no check is
 * made on them here.
 */
using Yummy.Types;

namespace Yummy.Contractors;

public class EnableEmployerSTPCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly int employerId;
    private readonly string abn;
    private readonly string employerName;
    private readonly string tradingName;

    public EnableEmployerSTPCommand(Guid id, int employerId, string abn, string employerName, string tradingName)
    {
        this.id = id;
        this.employerId = employerId;
        this.abn = abn;
        this.employerName = employerName;
        this.tradingName = tradingName;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<EnableEmployerSTPCommand>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// Each call builds a new event from the same stored values.
    /// </summary>
    public EmployerSTPEnabledEvent Accept()
        => new EmployerSTPEnabledEvent(id, employerId, abn, employerName, tradingName);

    public Guid Id => id;

    public int EmployerId => employerId;

    public string ABN => abn;

    public string EmployerName => employerName;

    public string TradingName => tradingName;

    public int EventStream => 20;
}
