/*
 * Defines the messages for changing an employee: UpdateEmployeeDtoCommand carries a full
 * OrgEmployeeDto and Accept turns it into EmployeeDtoUpdatedEvent, while
 * UploadEmployeePhotoOperation carries an image blob. Each message wraps itself with
 * Envelope.Create. The command and the operation pass a fresh Guid as the last argument, and the
 * event passes its own Id.
 */
using Talredex;
using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;


public class UpdateEmployeeDtoCommand : IYummyCommand
{
    public Guid Id { get; set; }
    public OrgEmployeeDto Employee { get; set; }

    public UpdateEmployeeDtoCommand(Guid id, OrgEmployeeDto employee)
    {
        Id = id;
        Employee = employee;
    }
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<UpdateEmployeeDtoCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());

    /// <summary>
    /// Copies the command's Id into the event. EmployeeId.Value throws InvalidOperationException
    /// when the DTO has no EmployeeId, so Accept needs a DTO that has one.
    /// </summary>
    public EmployeeDtoUpdatedEvent Accept() => new(Id, Employee.EmployeeId.Value, Employee.GetDisplayName());

}

public record EmployeeDtoUpdatedEvent(Guid Id, int EmployeeId, string Name, int EventStream = 10) : IYummyEvent
{
    /// <summary>
    /// Passes Id, not a new Guid, so the envelope carries the same Guid as the command it was
    /// accepted from.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<EmployeeDtoUpdatedEvent>.Create(this, orgCode, username, stationName, Id);

}


public class UploadEmployeePhotoOperation : IYummyOperation
{
    public Guid Id { get; set; }
    public int EmployeeId { get; set; }
    public byte[] Blob { get; set; }
    public ImageSize Size { get; set; }

    public UploadEmployeePhotoOperation(Guid id, int employeeId, byte[] blob, ImageSize size)
    {
        Id = id;
        Blob = blob;
        EmployeeId = employeeId;
        Size = size;
    }
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<UploadEmployeePhotoOperation>.Create(this, orgCode, username, stationName, Guid.NewGuid());

}
