/*
 * Reports that no picking history is cached, answers every report query with an empty list or the
 * type's Empty member, and fails any sync request at once. Status and dashboard results echo the
 * caller's dates, and the refresh result echoes the training window, so the requested range still
 * appears in each result.
 */
using Talredex.Central;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

public sealed class NotImplementedPickingHistoryCache : IPickingHistoryCache
{
    public Task<PickingHistoryCacheStatus> GetStatusAsync(
        OrgSumm organisation,
        DateOnly startDate,
        DateOnly endDate,
        CancellationToken cancellationToken = default)
    {
        // Returns a false leading flag with the message and the requested range passed through
        // unchanged. The numeric fields are zero, followed by null and false, and no cache lookup
        // takes place.
        return Task.FromResult(new PickingHistoryCacheStatus(
            false,
            "Picking history cache is not implemented for this host yet.",
            startDate,
            endDate,
            0,
            0,
            0,
            0,
            null,
            false));
    }

    public Task StartSyncAsync(
        OrgSumm organisation,
        DateOnly startDate,
        DateOnly endDate,
        PickingHistorySyncOptions options,
        CancellationToken cancellationToken = default)
    {
        // The method is not marked async, so the exception escapes from the call itself instead of
        // faulting a returned task. Code that stores the task before awaiting it meets the
        // exception at the call, not at the await.
        throw new NotImplementedException(
            "Picking history cache sync is not implemented for this host yet.");
    }

    public Task<IReadOnlyList<PickerTrendPoint>> GetPickerTrendsAsync(
        OrgSumm organisation,
        PickingHistoryReportFilter filter,
        CancellationToken cancellationToken = default)
    {
        // The filter is not read. The ranking and regression fact queries below return empty
        // arrays in the same way.
        return Task.FromResult<IReadOnlyList<PickerTrendPoint>>(Array.Empty<PickerTrendPoint>());
    }

    public Task<IReadOnlyList<PickerRankingRow>> GetPickerRankingsAsync(
        OrgSumm organisation,
        PickingHistoryReportFilter filter,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult<IReadOnlyList<PickerRankingRow>>(Array.Empty<PickerRankingRow>());
    }

    public Task<UnitDetailTrendSnapshot> GetUnitDetailTrendsAsync(
        OrgSumm organisation,
        PickingHistoryReportFilter filter,
        CancellationToken cancellationToken = default)
    {
        // Uses the type's own Empty member, as the score and regression analysis queries also do.
        return Task.FromResult(UnitDetailTrendSnapshot.Empty);
    }

    public Task<PickerScoreSnapshot> GetPickerScoresAsync(
        OrgSumm organisation,
        PickingHistoryReportFilter filter,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(PickerScoreSnapshot.Empty);
    }

    public Task<IReadOnlyList<PickerRegressionFactRow>> GetPickerRegressionFactsAsync(
        OrgSumm organisation,
        PickingHistoryReportFilter filter,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult<IReadOnlyList<PickerRegressionFactRow>>(
            Array.Empty<PickerRegressionFactRow>());
    }

    public Task<PickerRegressionAnalysis> GetPickerRegressionAnalysisAsync(
        OrgSumm organisation,
        PickingHistoryReportFilter filter,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(PickerRegressionAnalysis.Empty);
    }

    public Task<FarmOperationalDashboard> GetFarmOperationalDashboardAsync(
        OrgSumm organisation,
        DateOnly startDate,
        DateOnly endDate,
        int? locationId = null,
        CancellationToken cancellationToken = default)
    {
        // Passes locationId through even when it is null, together with the dates and message, so
        // the empty dashboard reflects the filter that was requested.
        return Task.FromResult(FarmOperationalDashboard.Empty(
            startDate,
            endDate,
            "Farm operational dashboard is not implemented for this host yet.",
            locationId));
    }

    public Task<PickerRegressionModelRefreshResult> RefreshPickerRegressionModelAsync(
        OrgSumm organisation,
        DateOnly trainingStart,
        DateOnly trainingEnd,
        CancellationToken cancellationToken = default)
    {
        // Returns a false leading flag with the message and echoes the training window back, with
        // zeros and nulls elsewhere. No model is trained or stored.
        return Task.FromResult(new PickerRegressionModelRefreshResult(
            false,
            "Picking regression model refresh is not implemented for this host yet.",
            null,
            trainingStart,
            trainingEnd,
            0,
            0,
            0,
            null,
            null));
    }
}
