namespace Yummy.Client.Work;

/// <summary>
/// One assignment of a tag number to an employee at a location, as this farm's tag history sync
/// pulls it: the server's sequence Id orders them, TimeAssigned says when it was given.
/// </summary>
public record WorkerTagLocalHistory(Guid WorkerTagLocalHistoryGuid, int? Id, int EmployeeId, int TagNumber, int LocationId, DateTimeOffset TimeAssigned);
