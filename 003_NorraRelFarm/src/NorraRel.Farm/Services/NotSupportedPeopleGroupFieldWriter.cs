/*
 * Refuses field writes without applying any. CanWrite is false, and WriteAsync maps each write, in
 * order, to a failed result for the same EmployeeId, so an empty batch gives an empty list.
 */
using System.Linq;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class NotSupportedPeopleGroupFieldWriter : IPeopleGroupFieldWriter
{
    public bool CanWrite => false;

    public Task<IReadOnlyList<PeopleGroupWriteResult>> WriteAsync(IReadOnlyList<PeopleGroupFieldWrite> writes, CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyList<PeopleGroupWriteResult>>(writes
            .Select(w => new PeopleGroupWriteResult(w.EmployeeId, false, "Editing is not available in this host."))
            .ToList());
}
