namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupSource
{
    string GroupId { get; }

    Task<PeopleGroupListResult> ListAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default);

    Task<PeopleGroupCountResult> CountAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default);
}
