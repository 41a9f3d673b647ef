using Yummy.Types;

namespace Yummy.Picking;

/// <summary>
/// A pick record was moved to another block, row and cell.
/// </summary>
public record PickRecordBlockComboUpdatedEvent(Guid Id, Guid PickRecordGuid, int BlockId, int? RowId, int? CellId, int EventStream = 40) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickRecordBlockComboUpdatedEvent>.Create(this, orgCode, username, stationName, PickRecordGuid);
}

/// <summary>
/// A pick record's container (picking unit) type was changed.
/// </summary>
public record PickRecordContainerTypeUpdatedEvent(Guid Id, Guid PickRecordGuid, int UnitId, int EventStream = 40) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickRecordContainerTypeUpdatedEvent>.Create(this, orgCode, username, stationName, PickRecordGuid);
}

/// <summary>
/// A pick record's quantity (its fill factor, numerator over denominator) was changed.
/// </summary>
public record PickRecordQuantityUpdatedEvent(Guid Id, Guid PickRecordGuid, int Numerator, int Denominator, int EventStream = 40) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickRecordQuantityUpdatedEvent>.Create(this, orgCode, username, stationName, PickRecordGuid);
}

/// <summary>
/// A pick record was given to another picker.
/// </summary>
public record PickRecordEmployeeUpdatedEvent(Guid Id, Guid PickRecordGuid, int EmployeeId, int EventStream = 40) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickRecordEmployeeUpdatedEvent>.Create(this, orgCode, username, stationName, PickRecordGuid);
}

/// <summary>
/// A pick record's net and empty weights were corrected.
/// </summary>
public record PickRecordWeightUpdatedEvent(Guid Id, Guid PickRecordGuid, float NewNetWeight, float NewEmptyWeight, int EventStream = 40) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<PickRecordWeightUpdatedEvent>.Create(this, orgCode, username, stationName, PickRecordGuid);
}
