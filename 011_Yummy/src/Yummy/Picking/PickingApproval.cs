/*
 * Carries a pick-rate approval from command to event. ApprovePickRatesCommand holds the work date,
 * the per-employee approved rates, the approver, the approval time, an optional lunch-time
 * override, notes, the division code and the location. Accept turns it into a
 * PickingRatesApprovedEvent with the same data. The event mirrors the command's fields, is
 * published on stream 90 and, like the command, wraps itself for sending through Envelop.
 */
namespace Yummy.Picking;

using Yummy.Types;

/// <summary>
/// Approval command for pickrates.
/// </summary>
public class ApprovePickRatesCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly DateTime workDate;
    /// <summary>
    /// Each tuple is one approved rate: employee id, approved-to text, rate and container type
    /// code. The array is passed on to the event by reference, so the command and the event share
    /// it.
    /// </summary>
    private readonly (int employeeId, string approvedTo, decimal approvedRate, int containerTypeCode)[] approvedRates;
    private readonly string approvedBy;
    private readonly DateTimeOffset approvedAt;
    private readonly float? lunchTimeOverride;
    private readonly string notes;
    private readonly string divisionCode;
    private readonly int locationId;

    public ApprovePickRatesCommand(
        Guid id,
        DateTime workDate,
        (int employeeId, string approvedTo, decimal approvedRate, int containerTypeCode)[] approvedRates,
        string approvedBy,
        DateTimeOffset approvedAt,
        float? lunchTimeOverride,
        string notes,
        string divisionCode = "GENERAL",
        int locationId = 1
    )
    {
        this.id = id;
        this.workDate = workDate;
        this.approvedRates = approvedRates;
        this.approvedBy = approvedBy;
        this.approvedAt = approvedAt;
        this.lunchTimeOverride = lunchTimeOverride;
        this.notes = notes;
        this.divisionCode = divisionCode;
        this.locationId = locationId;
    }

    /// <summary>
    /// Builds the approval event with a fresh Guid, so its Id differs from the command's Id. The
    /// rates array, notes and override pass through unchanged, as do the "GENERAL" and 1 defaults
    /// when the caller leaves out the division and location.
    /// </summary>
    public PickingRatesApprovedEvent Accept() =>
        new(
            Guid.NewGuid(),
            workDate,
            approvedRates,
            approvedBy,
            approvedAt,
            lunchTimeOverride,
            notes,
            divisionCode,
            locationId
        );

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ApprovePickRatesCommand>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public DateTime WorkDate => workDate;

    public (int employeeId, string approvedTo, decimal approvedRate, int containerTypeCode)[] ApprovedRates
        => approvedRates;

    public string ApprovedBy => approvedBy;

    public DateTimeOffset ApprovedAt => approvedAt;

    /// <summary>
    /// Null means no lunch-time override was given.
    /// </summary>
    public float? LunchTimeOverride => lunchTimeOverride;

    public string Notes => notes;

    public string DivisionCode => divisionCode;

    public int LocationId => locationId;
}

/// <summary>
/// Built by ApprovePickRatesCommand.Accept, or directly with the same arguments; unlike the
/// command, it carries an EventStream.
/// </summary>
public class PickingRatesApprovedEvent : IYummyEvent
{
    private readonly Guid id;
    private readonly DateTime workDate;
    private readonly (int employeeId, string approvedTo, decimal approvedRate, int containerTypeCode)[] approvedRates;
    private readonly string approvedBy;
    private readonly DateTimeOffset approvedAt;
    private readonly float? lunchTimeOverride;
    private readonly string notes;
    private readonly string divisionCode;
    private readonly int locationId;

    public PickingRatesApprovedEvent(
        Guid id,
        DateTime workDate,
        (int employeeId, string approvedTo, decimal approvedRate, int containerTypeCode)[] approvedRates,
        string approvedBy,
        DateTimeOffset approvedAt,
        float? lunchTimeOverride,
        string notes,
        string divisionCode = "GENERAL",
        int locationId = 1
    )
    {
        this.id = id;
        this.workDate = workDate;
        this.approvedRates = approvedRates;
        this.approvedBy = approvedBy;
        this.approvedAt = approvedAt;
        this.lunchTimeOverride = lunchTimeOverride;
        this.notes = notes;
        this.divisionCode = divisionCode;
        this.locationId = locationId;
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<PickingRatesApprovedEvent>.Create(this, orgCode, username, stationName);

    /// <summary>
    /// Fixed at stream 90, apart from the 40 used by the pick and weigh-in events and the 30 used
    /// for lunch.
    /// </summary>
    public int EventStream => 90;

    public Guid Id => id;

    public DateTime WorkDate => workDate;

    public (int employeeId, string approvedTo, decimal approvedRate, int containerTypeCode)[] ApprovedRates
        => approvedRates;

    public string ApprovedBy => approvedBy;

    public DateTimeOffset ApprovedAt => approvedAt;

    public float? LunchTimeOverride => lunchTimeOverride;

    public string Notes => notes;

    public string DivisionCode => divisionCode;

    public int LocationId => locationId;
}
