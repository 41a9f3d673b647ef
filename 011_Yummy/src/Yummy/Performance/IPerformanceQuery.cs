/*
 * Extends the pending warning reads with per-day empty tray packers, tray packer detail and punnet
 * packer performance. It adds warnings by day, week or since a moment, which form a separate
 * overload set from the pending ones, and the warning types.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public interface IPerformanceQuery : IPendingWarningQuery
{
    Task<IEnumerable<EmptyTrayPacker>> GetEmptyTrayPackersAsync(DateTime day);
    
    Task<IEnumerable<TrayPackerDetail>> GetTrayPackerDetailAsync(DateTime day);
    
    Task<IEnumerable<PerfPackerPunnet>> GetPunnetPackerPerformanceAsync(DateTime day);
    
    Task<IEnumerable<Warning>> GetWarningsAsync(DateTime day);
    
    Task<IEnumerable<Warning>> GetWarningsAsync(YummyWeek week);

    Task<IEnumerable<Warning>> GetWarningsSinceAsync(DateTime since);
    
    Task<IEnumerable<WarningType>> GetWarningTypesAsync();
}
