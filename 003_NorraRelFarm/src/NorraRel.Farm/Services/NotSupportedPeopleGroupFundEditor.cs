/*
 * Turns fund editing off. CanEdit is false, a fund search returns no matches, and both ways of
 * assigning a fund report failure with zero employees affected, whatever ids or usi are passed.
 * Every result carries the same not-available message, and no argument is read.
 */
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class NotSupportedPeopleGroupFundEditor : IPeopleGroupFundEditor
{
    public bool CanEdit => false;

    public Task<PeopleGroupFundSearchResult> SearchFundsAsync(string text, CancellationToken cancellationToken = default) =>
        Task.FromResult(new PeopleGroupFundSearchResult([], "Fund editing is not available in this host."));

    public Task<PeopleGroupFundSetResult> SetFundAsync(IReadOnlyCollection<int> employeeIds, string usi, CancellationToken cancellationToken = default) =>
        Task.FromResult(new PeopleGroupFundSetResult(false, 0, "Fund editing is not available in this host."));

    public Task<PeopleGroupFundSetResult> ApplyEmployerDefaultFundAsync(IReadOnlyCollection<int> employeeIds, CancellationToken cancellationToken = default) =>
        Task.FromResult(new PeopleGroupFundSetResult(false, 0, "Fund editing is not available in this host."));
}
