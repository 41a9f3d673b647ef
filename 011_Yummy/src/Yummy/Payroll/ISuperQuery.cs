/*
 * Declares superannuation reads: every fund, per-contractor employee super records over a period,
 * and the default fund, with an optional contractor.
 */
using Yummy.Types;

namespace Yummy.Payroll;

public interface ISuperQuery
{
    Task<IEnumerable<SuperFund>> GetSuperFunds();
    
    Task<ResultMessage<IEnumerable<EmployeeSuperRecord>>> GetContractorSuperAsync(DateTime start, DateTime end, int contractorId);

    Task<SuperFund> GetDefaultSuperFund(int? contractorId = null);
}
