/*
 * Operation naming an old and a new employee id, with publicly settable properties.
 */
namespace Yummy.Employees;

using Yummy.Types;
public class ReuploadEmployeePhotoUnderDifferentIdOperation(Guid id, int oldEmployeeId, int newEmployeeId) : IYummyOperation
{
    public Guid Id { get; set; } = id;
    public int OldEmployeeId { get; set; } = oldEmployeeId;
    public int NewEmployeeId { get; set; } = newEmployeeId;

    /// <summary>
    /// A new Guid is passed on each call instead of Id, so repeated calls differ in that argument.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName) => 
        Envelope<ReuploadEmployeePhotoUnderDifferentIdOperation>.Create(this, orgCode, username, stationName, Guid.NewGuid());
}
