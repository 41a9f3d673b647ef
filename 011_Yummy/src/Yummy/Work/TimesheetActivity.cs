using ProtoBuf;

namespace Yummy.Work;

/// <summary>
/// An activity that time is booked to (picking, pruning, ...). An activity with a system code is
/// one the system relies on; piecemeal activities are paid by the piece, team ones by the team.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record TimesheetActivity(
    [property: ProtoMember(1)] int Id,
    [property: ProtoMember(2)] string? SystemCode,
    [property: ProtoMember(3)] string Description,
    [property: ProtoMember(4)] int Order,
    [property: ProtoMember(5)] string? DivisionCode,
    [property: ProtoMember(6)] string? GLCode,
    [property: ProtoMember(7)] bool IsPiecemeal,
    [property: ProtoMember(8)] bool Archived,
    [property: ProtoMember(9)] string? Category,
    [property: ProtoMember(10)] bool IsTeam,
    [property: ProtoMember(11)] int? PayItemTypeId = null)
{
    /// <summary>
    /// The activity a worker clocks on to when clocking off.
    /// </summary>
    public bool IsClockOff => SystemCode == ActivitySystemCodes.ClockOff;

    /// <summary>
    /// A blank choice for lists, with id -1 and the given description.
    /// </summary>
    public static TimesheetActivity Empty(string description) =>
        new(-1, null, description, 0, null, null, false, false, null, false);
}
