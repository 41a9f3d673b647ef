/*
 * Immutable event that records a net average tray weight, with its unit name and a respect flag,
 * for one work date, division code and location. The constructor sets every value once, getters
 * read them back, and Envelop wraps the event for sending with the organisation, user and station.
 */
namespace Yummy.Picking;

using Yummy.Types;

/// <summary>
/// Average tray weight.
/// </summary>
public class AverageTrayWeightSetEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly DateTime workDate;
    private readonly string divisionCode;
    private readonly int locationId;
    private readonly decimal netAvgWeight;
    private readonly string unitName;
    private readonly bool respect;

    public AverageTrayWeightSetEvent(
        Guid id,
        DateTime workDate,
        string divisionCode,
        int locationId,
        decimal netAvgWeight,
        string unitName,
        bool respect,
        int eventStream = 40
    )
    {
        this.id = id;
        this.workDate = workDate;
        this.divisionCode = divisionCode;
        this.locationId = locationId;
        this.netAvgWeight = netAvgWeight;
        this.unitName = unitName;
        this.respect = respect;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<AverageTrayWeightSetEvent>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public DateTime WorkDate => workDate;

    public string DivisionCode => divisionCode;

    public int LocationId => locationId;

    public decimal NetAvgWeight => netAvgWeight;

    public string UnitName => unitName;

    public bool Respect => respect;
    /// <summary>
    /// The stream number is 40 for every instance.
    /// </summary>
    public int EventStream {get;} =40;
}
