/*
 * Declares payslip reads, each returning a ResultMessage. Single payslips and YTD records are read
 * by payslip id. Period lists for payslips and for YTD records are narrowed in parallel ways:
 * everyone, one employee, one contractor or one recruiter. The payslip item types are also
 * declared.
 */
using Yummy.Types;

namespace Yummy.Payroll;

public interface IPayslipQuery
{
    Task<ResultMessage<Payslip>> GetPayslip(int payslipId);
    
    Task<ResultMessage<List<Payslip>>> GetPayslips(DateTime periodStart, DateTime periodEnd);
    
    Task<ResultMessage<List<Payslip>>> GetPayslips(DateTime periodStart, DateTime periodEnd, int employeeId);
    
    Task<ResultMessage<List<Payslip>>> GetPayslipsForContractor(DateTime periodStart, DateTime periodEnd, int contractorId);

    /// <summary>
    /// Unlike the sibling period calls, this one returns an IEnumerable rather than a List.
    /// </summary>
    Task<ResultMessage<IEnumerable<Payslip>>> GetPayslipsForRecruiter(DateTime periodStart, DateTime periodEnd,
        int recruiterId);

    Task<ResultMessage<List<PayslipItemType>>> GetPayslipItemTypes();

    /// <summary>
    /// The payload type is nullable, so a payslip id may come back with no YTD record.
    /// </summary>
    Task<ResultMessage<PayslipYtd?>> GetPayslipYtd(int payslipId);

    Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtds(DateTime periodStart, DateTime periodEnd);
    
    Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtds(DateTime periodStart, DateTime periodEnd, int employeeId);
    
    Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtdsForContractor(DateTime periodStart, DateTime periodEnd,
        int contractorId);

    Task<ResultMessage<List<PayslipYtd>>> GetPayslipYtdsForRecruiter(DateTime periodStart, DateTime periodEnd,
        int recruiterId);
}
