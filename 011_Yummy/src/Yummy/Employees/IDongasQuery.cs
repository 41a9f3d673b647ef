/*
 * Reads Donga records, occupancy records per employee or per Donga, occupants, an occupancy
 * overview, rent info and a weekly rent audit per employee. All calls are async, and all return a
 * List except the single occupancy record for an employee.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.Employees;

public interface IDongasQuery
{
	Task<List<Donga>> GetDongasAsync();
	Task<DongaOccupancyRecord> GetDongaOccupancyRecordAsync(int employeeId);
	Task<List<DongaOccupancyRecord>> GetPreviousOccupancyRecordsAsync(int employeeId);
	Task<List<EmployeeSummary>> GetDongaOccupants(int dongaId);
	Task<List<DongaOccupancyRecord>> GetDongaOccupancyRecordsAsync(int dongaId);
	Task<List<DongaOccupancyRecord>> GetDongasOccupancyOverviewAsync();
	Task<List<RentInfoRecord>> GetCurrentRentInfoAsync();
	Task<List<WeeklyRentReport>> GetWeeklyRentAudit(int employeeId);
}
