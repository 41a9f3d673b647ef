/*
 * Carries one employee's pay-related values as of a date, with two derived flags: whether a
 * customised base rate is set, and whether a Level 1 employee has passed three months of service.
 */
using System;

namespace Yummy.Employees
{
    public record EmployeePayVarsReport(int EmployeeId, string EmployeeName, string EmployerName, DateTime StartDate, int DaysWorked, int? DaysPreviousExperience, string TaxType, string EmploymentBasis, string ClassificationLevel, DateTime? PayRateEffectiveDate, decimal HourlyRateBase, decimal HourlyRate, decimal DefaultHourlyRate, decimal? CustomisedRateBase, DateTime AsOfDate)
    {
        public bool IsCustomRate
        {
            get
            {
                return CustomisedRateBase != null;   
            }
        }

        public bool MightLevelUp
        {
            get
            {
                if (this.ClassificationLevel == "Level 1")
                {
                    // The comparison is strict, so an AsOfDate exactly three months after
                    // StartDate gives false.
                    return this.StartDate.AddMonths(3) < this.AsOfDate;
                }
                return false;
            }
        }
    }
}
