/*
 * Declares tray packing reads over a date range: packed against sold totals per batch number as
 * named tuples, double scans, and packed trays.
 */
namespace Yummy.Packing;

using Yummy.Types;

public interface ITrayPackingQuery
{
    Task<IEnumerable<(string BatchNumber, int TotalTrays, int TotalSold)>> GetPackedVsSoldAsync(DateTime startDate, DateTime endDate);
    
    Task<IEnumerable<PackedTray>> GetDoubleScansAsync(DateTime startDate, DateTime endDate);

    Task<ResultMessage<IEnumerable<PackedTray>>> GetPeriodAsync(DateTime startDate, DateTime endDate);
}
