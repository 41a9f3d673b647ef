using ProtoBuf;
using Yummy.Agronomy;
using Yummy.List;

namespace Yummy.Picking;

/// <summary>
/// One weighed container (or batch of containers) of picked fruit, as stored.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PickRecord(
    [property: ProtoMember(1)] int? PickRecordId,
    [property: ProtoMember(2)] Guid PickRecordGuid,
    [property: ProtoMember(3)] int EmployeeId,
    [property: ProtoMember(4)] DateTimeOffset PickedAt,
    [property: ProtoMember(5)] int UnitId,
    [property: ProtoMember(6)] int FillFactorNumerator,
    [property: ProtoMember(7)] int FillFactorDenominator,
    [property: ProtoMember(8)] float NetWeight,
    [property: ProtoMember(9)] float EmptyWeight,
    [property: ProtoMember(10)] int ContainerCount,
    [property: ProtoMember(11)] int BlockId,
    [property: ProtoMember(12)] int? RowId,
    [property: ProtoMember(13)] int? CellId,
    [property: ProtoMember(14)] string StationName,
    [property: ProtoMember(15)] int? Cage,
    [property: ProtoMember(16)] int? PayslipId = null);

/// <summary>
/// A picker's place in the weigh-in order under a pick record: the sequence number given to the
/// employee's pick at that time.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PickSequence(
    [property: ProtoMember(1)] Guid PickSequenceGuid,
    [property: ProtoMember(2)] int? PickSequenceId,
    [property: ProtoMember(3)] Guid PickRecordGuid,
    [property: ProtoMember(4)] int EmployeeId,
    [property: ProtoMember(5)] DateTimeOffset PickedAt,
    [property: ProtoMember(6)] int SequenceNumber);

/// <summary>
/// One numbered tray weighed in under a pick record.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PickTray(
    [property: ProtoMember(1)] Guid PickTrayGuid,
    [property: ProtoMember(2)] int? PickTrayId,
    [property: ProtoMember(3)] Guid PickRecordGuid,
    [property: ProtoMember(4)] int EmployeeId,
    [property: ProtoMember(5)] DateTimeOffset PickedAt,
    [property: ProtoMember(6)] int TrayNumber,
    [property: ProtoMember(7)] float? EmptyWeight = null)
{
    /// <summary>
    /// A tray number about to be weighed in again, while its last weigh-in is more recent than
    /// its definition's PossibleTheftMinutes, may have been taken from another picker. Returns
    /// the earlier weigh-ins of each such tray number, at most one for each number. The division
    /// comes from the block's cultivar.
    /// </summary>
    public static (bool detected, IEnumerable<PickTray> doubles) DetectTheft(
        IEnumerable<PickTray> weighIns,
        IEnumerable<TrayDefinition> definitions,
        IEnumerable<Cultivar>? cultivars,
        Block? block,
        IEnumerable<int> trayNumbers)
    {
        var divisionCode = Division.GetDivisionCode(cultivars ?? [], block);
        var doubles = new List<PickTray>();
        foreach (var trayNumber in trayNumbers.Distinct())
        {
            var definition = TrayDefinition.FromTrayNumber(trayNumber, definitions, divisionCode);
            if (definition?.PossibleTheftMinutes is null) continue;
            var recent = weighIns
                .Where(a => a.TrayNumber == trayNumber)
                .Where(a => Math.Abs((DateTimeOffset.Now - a.PickedAt).TotalMinutes) < (double)definition.PossibleTheftMinutes)
                .OrderByDescending(a => a.PickedAt)
                .FirstOrDefault();
            if (recent is not null) doubles.Add(recent);
        }
        return (doubles.Count > 0, doubles);
    }
}

/// <summary>
/// A recorded picking box (bucket or tray) under a batch unit.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PickBox(
    [property: ProtoMember(1)] Guid PickBoxGuid,
    [property: ProtoMember(2)] int? PickBoxId,
    [property: ProtoMember(3)] int EmployeeId,
    [property: ProtoMember(4)] int? SequenceNumber,
    [property: ProtoMember(5)] DateTimeOffset PickedAt,
    [property: ProtoMember(6)] int TrayNumber,
    [property: ProtoMember(7)] int FillFactorNumerator,
    [property: ProtoMember(8)] int FillFactorDenominator,
    [property: ProtoMember(9)] float NetWeight,
    [property: ProtoMember(10)] float EmptyWeight,
    [property: ProtoMember(11)] int FieldNumber,
    [property: ProtoMember(12)] string StationName,
    [property: ProtoMember(13)] int? BatchUnitNumber,
    [property: ProtoMember(14)] int? PayslipId);

/// <summary>
/// A pick as a picker's work event: when and where it was weighed and how much of which unit.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PickEventRecord(
    [property: ProtoMember(1)] int RecordId,
    [property: ProtoMember(2)] DateTime RecordedAt,
    [property: ProtoMember(3)] int BlockId,
    [property: ProtoMember(4)] string StationName,
    [property: ProtoMember(5)] string UnitName,
    [property: ProtoMember(6)] string UnitDetail,
    [property: ProtoMember(7)] decimal KgsPicked,
    [property: ProtoMember(8)] decimal OuterCount,
    [property: ProtoMember(9)] decimal InnerCount,
    [property: ProtoMember(10)] bool IsRubbish) : Yummy.Performance.IPerfEvent
{
    /// <summary>
    /// Kgs, outers and inners picked, as pay variants 0, 1 and 2.
    /// </summary>
    public IEnumerable<Yummy.Performance.QuantityVariant> Quantities =>
        [new(0, KgsPicked), new(1, OuterCount), new(2, InnerCount)];
}

/// <summary>
/// A time row as moved with a picker's day from one worker to another.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record TimesheetRecordDto(
    [property: ProtoMember(1)] int TimesheetRecordId,
    [property: ProtoMember(2)] int EmployeeId,
    [property: ProtoMember(3)] DateTime StartTime,
    [property: ProtoMember(4)] DateTime? FinishTime,
    [property: ProtoMember(5)] decimal LunchTime,
    [property: ProtoMember(6)] int? SessionId);

/// <summary>
/// A picker's clock-on and clock-off of a day.
/// </summary>
public record PickerTime(int EmployeeId, DateTime StartedAt, DateTime FinishedAt);

/// <summary>
/// One weigh-in as shown on the tray weights and detective screens.
/// </summary>
public record PickingWeighInStats(int EmployeeId, DateTime WeighedAt, string UnitName, float GrossWeight, float NetWeight,
    int ContainerCount, string StationName, int FieldNumber, string? DivisionCode = null, int LocationId = 0, int[]? Trays = null,
    bool IsRubbish = false)
{
    /// <summary>
    /// The numbers of the trays weighed in; none when the weigh-in has no tray numbers.
    /// </summary>
    public IEnumerable<int> GetTrays() => Trays ?? [];

    /// <summary>
    /// The net weight a container, e.g. 22.5 kg over 9 trays gives 2.5; 0 without containers.
    /// </summary>
    public decimal TrayNetWeightAvg => ContainerCount == 0 ? 0 : (decimal)NetWeight / ContainerCount;

    /// <summary>
    /// The table the weigh-in was recorded in: tray numbers, worker tags or team tags.
    /// </summary>
    public PickTable Table { get; init; }

    /// <summary>
    /// The worker tags scanned with the weigh-in.
    /// </summary>
    public string[] WorkerTags { get; init; } = [];

    /// <summary>
    /// The team tags scanned with the weigh-in.
    /// </summary>
    public string[] TeamTags { get; init; } = [];

    /// <summary>
    /// The inner containers (punnets) weighed in; 0 for a unit picked without them.
    /// </summary>
    public int InnerCount { get; init; }

    /// <summary>
    /// Full picking numbers each tray; true when any of the weigh-ins holds tray numbers.
    /// </summary>
    public static bool IsProbablyFullPicking(IEnumerable<PickingWeighInStats> weighins) =>
        weighins.Any(w => w.GetTrays().Any());
}

/// <summary>
/// The kilograms picked per hour for a division at a location on one day.
/// </summary>
public record DailyPickRate(DateTime Date, string DivisionCode, int LocationId, decimal KgsPicked, decimal HoursWorked)
{
    public decimal KgsPerHour => HoursWorked == 0 ? 0 : KgsPicked / HoursWorked;
}
