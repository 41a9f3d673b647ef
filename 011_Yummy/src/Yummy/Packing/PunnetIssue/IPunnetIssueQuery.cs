/*
 * Declares punnet issue and packing reads in two styles. Calls keyed by WorkSessionVars return
 * their rows inside a ResultMessage. Calls keyed by YummyWeek or a date range return plain
 * sequences, or a PayRunState. Besides punnet rows, previous closings and duplicates, it declares
 * packer totals, the punnet packing dashboard and its detail rows, and the season performance
 * reads.
 */
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue
{
    public interface IPunnetIssueQuery
    {
        Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPackingPunnetsAsync(WorkSessionVars sessionVars);
        
        Task<ResultMessage<IEnumerable<PackingPunnet>>> GetPreviousClosingsAsync(WorkSessionVars sessionVars);
        
        Task<ResultMessage<IEnumerable<PackingPunnet>>> GetDuplicatesAsync(WorkSessionVars sessionVars);
        
        /// <summary>
        /// An overload of the session-vars call above that takes a week instead and returns the
        /// rows without a ResultMessage wrapper.
        /// </summary>
        Task<IEnumerable<PackingPunnet>> GetPackingPunnetsAsync(YummyWeek week);
        
        Task<IEnumerable<PackingPunnet>> GetClosingsAsync(YummyWeek week);
        
        Task<PayRunState> GetPayRunStateAsync(YummyWeek week);
        
        Task<IEnumerable<object>> GetPackedVsSoldAsync(YummyWeek week);
        
        Task<IEnumerable<PackerTotal>> GetPackerTotalsAsync(DateTime start, DateTime end);
        
        Task<IEnumerable<PunnetPackingDashboardRow>> GetPunnetPackingDashboardAsync(PunnetPackingDashboardRequest request);

        Task<IEnumerable<PunnetPackingDashboardDetailRow>> GetPunnetPackingDashboardDetailAsync(
            PunnetPackingDashboardRequest request);

        Task<IEnumerable<PunnetPackingSeasonPerformanceDay>> GetPunnetPackingSeasonPerformanceAsync(
            PunnetPackingSeasonPerformanceRequest request);

        Task<PunnetPackingSeasonPerformanceWindowRead> GetPunnetPackingSeasonPerformanceWindowAsync(
            YummySeason season);
    }
}
