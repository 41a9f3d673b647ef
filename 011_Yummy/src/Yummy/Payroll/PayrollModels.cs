/*
 * Defines payroll accrual records and a fixed set of three leave entitlement types. The display
 * model maps a PayeeAccrual to display fields and fills in its description by matching the
 * entitlement id against the cached type list.
 */
using System;
using System.Linq;

namespace Yummy.Payroll;

public record PayeeAccrualRecordFull(int Id, int? PayslipId, int EmployeeId, int ContractorId,
DateTime WorkDate, DateTime AccrualDate, int EntitlementTypeId, string Description, decimal Quantity, decimal? Rate, int? ActivityId, int? LocationId,
DateTimeOffset CreatedAt);

public record PayeeAccrualRecord(int PayslipId, int EmployeeId, int ContractorId, 
int EntitlementTypeId, decimal Quantity);

public record EntitlementType(int Id, string Description, string Unit)
{
    /// <summary>
    /// Stays null until the first GetEntitlements call fills it; later calls return the same array.
    /// </summary>
    static EntitlementType[] allEntitlements;
    public static EntitlementType[] GetEntitlements()
    {
        if (allEntitlements == null)
            allEntitlements = [AnnualLeave, PersonalLeave, TimeOffInLieu];
        return allEntitlements;
    }

    /// <summary>
    /// Each access builds a new record, but record value equality makes these copies compare equal.
    /// </summary>
    public static EntitlementType AnnualLeave => new (1, "Annual Leave", "Hours");
    public static EntitlementType PersonalLeave => new(2, "Personal Leave", "Hours");
    public static EntitlementType TimeOffInLieu => new(3, "TOIL", "Hours");

}

public record PayeeAccrualDisplayVM(int EmployeeId, int ContractorId,
int EntitlementTypeId, string Description, decimal Quantity)
{
    public static PayeeAccrualDisplayVM From(PayeeAccrual acc)
    {
        // An EntitlementTypeId outside 1–3 matches nothing, so the description becomes null.
        var description = EntitlementType.GetEntitlements().FirstOrDefault(a => a.Id == acc.EntitlementTypeId)?.Description;
        return new PayeeAccrualDisplayVM(acc.EmployeeId, acc.ContractorId, acc.EntitlementTypeId, description,
            acc.Quantity);
    }
}
