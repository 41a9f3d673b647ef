namespace Yummy.Payroll
{
    /// <summary>
    /// A kind of line that can appear on a payslip; Id is one of PayslipItemTypes.
    /// </summary>
    public record PayslipItemType(int Id, string Description, bool Archived = false, bool IsCustom = false);
}

namespace Yummy.Enums
{
    /// <summary>
    /// The payslip item types that a payslip screen works out itself rather than takes as entered.
    /// </summary>
    public enum PayslipItemType
    {
        PaygTax = Yummy.Payroll.PayslipItemTypes.Tax,
        SuperYearEnd = Yummy.Payroll.PayslipItemTypes.SuperOld,
        SuperNow = Yummy.Payroll.PayslipItemTypes.SuperGuarantee,
    }
}
