/*
 * Event for one picker weigh-in: the employee, time, station, field number, optional cage and
 * gross weight, the tray numbers involved and any warning texts. The constructor fixes the values,
 * getters expose them on stream 40, and Envelop passes the event's id to Envelope.Create along
 * with the organisation, user and station.
 */
namespace Yummy.Picking;

using Yummy.Types;

public class PickerWeighInEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly int employeeId;
    private DateTimeOffset weighedAt;
    private string stationName;
    private readonly int fieldNumber;
    private readonly int? cage;
    private float? grossWeight;
    private int[] trayNumbers;
    private string[] warnings;

    public PickerWeighInEvent(Guid id, int employeeId, DateTimeOffset weighedAt, string stationName, int fieldNumber, int? cage, float? grossWeight, int[] trayNumbers, string[] warnings, int eventStream = 40)
    {
        this.id = id;
        this.employeeId = employeeId;
        this.weighedAt = weighedAt;
        this.stationName = stationName;
        this.fieldNumber = fieldNumber;
        this.cage = cage;
        this.grossWeight = grossWeight;
        this.trayNumbers = trayNumbers;
        this.warnings = warnings;
        this.EventStream = 40;
    }

    public Guid Id => id;
    public int EmployeeId => employeeId;
    public DateTimeOffset WeighedAt => weighedAt;
    public string StationName => stationName;
    public int FieldNumber => fieldNumber;
    public int? Cage => cage;
    public float? GrossWeight => grossWeight;
    /// <summary>
    /// TrayNumbers and Warnings return the stored arrays themselves, so callers share their
    /// contents and can change them.
    /// </summary>
    public int[] TrayNumbers => trayNumbers;
    public string[] Warnings => warnings;

    public int EventStream { get; private set; }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PickerWeighInEvent>.Create(this, orgCode, username, stationName, id);
}
