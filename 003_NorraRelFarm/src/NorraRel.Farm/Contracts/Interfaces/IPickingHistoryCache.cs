using Talredex.Central;

namespace NorraRel.Farm.Contracts;

public interface IPickingHistoryCache
{
    Task<PickingHistoryCacheStatus> GetStatusAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default);

    Task StartSyncAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, PickingHistorySyncOptions options, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PickerTrendPoint>> GetPickerTrendsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PickerRankingRow>> GetPickerRankingsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default);

    Task<UnitDetailTrendSnapshot> GetUnitDetailTrendsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default);

    Task<PickerScoreSnapshot> GetPickerScoresAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PickerRegressionFactRow>> GetPickerRegressionFactsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default);

    Task<PickerRegressionAnalysis> GetPickerRegressionAnalysisAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default);

    Task<FarmOperationalDashboard> GetFarmOperationalDashboardAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, int? locationId = null, CancellationToken cancellationToken = default);

    Task<PickerRegressionModelRefreshResult> RefreshPickerRegressionModelAsync(OrgSumm organisation, DateOnly trainingStart, DateOnly trainingEnd, CancellationToken cancellationToken = default);
}
