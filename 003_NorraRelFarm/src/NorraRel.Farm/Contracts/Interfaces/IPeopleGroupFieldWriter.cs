
namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupFieldWriter
{
    bool CanWrite { get; }

    Task<IReadOnlyList<PeopleGroupWriteResult>> WriteAsync(IReadOnlyList<PeopleGroupFieldWrite> writes, CancellationToken cancellationToken = default);
}
