
namespace NorraRel.Farm.Contracts;

public interface IPeopleGroupFundEditor
{
    bool CanEdit { get; }

    Task<PeopleGroupFundSearchResult> SearchFundsAsync(string text, CancellationToken cancellationToken = default);

    Task<PeopleGroupFundSetResult> SetFundAsync(IReadOnlyCollection<int> employeeIds, string usi, CancellationToken cancellationToken = default);

    Task<PeopleGroupFundSetResult> ApplyEmployerDefaultFundAsync(IReadOnlyCollection<int> employeeIds, CancellationToken cancellationToken = default);
}
