using Yummy.Types;

namespace Yummy.Picking;

/// <summary>
/// Moves a stored pick record to another employee.
/// </summary>
public record UpdatePickRecordEmployeeCommand(Guid Id, Guid PickRecordGuid, int EmployeeId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<UpdatePickRecordEmployeeCommand>.Create(this, orgCode, username, stationName, PickRecordGuid);
}

/// <summary>
/// Corrects a stored pick record's net weight; the empty weight is the record's own, sent back
/// with it.
/// </summary>
public record UpdatePickRecordWeightCommand(Guid Id, Guid PickRecordGuid, float NetWeight, float EmptyWeight) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<UpdatePickRecordWeightCommand>.Create(this, orgCode, username, stationName, PickRecordGuid);
}

/// <summary>
/// Changes a stored pick record's container type to the tray definition whose range starts at
/// UnitId.
/// </summary>
public record UpdatePickRecordContainerTypeCommand(Guid Id, Guid PickRecordGuid, int UnitId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<UpdatePickRecordContainerTypeCommand>.Create(this, orgCode, username, stationName, PickRecordGuid);
}
