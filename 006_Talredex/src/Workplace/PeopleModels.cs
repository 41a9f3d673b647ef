/*
 * Picks the employment record and the employment variables that apply to an employee on a given
 * date. Each lookup filters the history arrays by start or effective date and takes the latest
 * entry that is not after the date. The host-placement lookup also checks the employer and the
 * termination date. If those checks fail, it falls back to that employer's earliest future record.
 */
using System;
using System.Linq;

namespace Talredex.Workplace
{
    public record class EmploymentVars(int EmployeeId, DateTime EffectiveDate, string TaxType, string EmploymentBasis, string ClassificationLevel, decimal? HourlyRateBase = null)
    {
    }

    public record class EmploymentHistory(EmploymentRecord[] Records, EmploymentVars[] Vars)
    {
        public EmploymentRecord? GetEmploymentForHostPlacement(int employerId, DateTime placementDate)
        {
            var asOf = placementDate.Date;

            var matchingEmployer = Records
                .Where(a => a.EmployerId == employerId)
                .ToArray();

            var activeEmployment = Records
                .Where(a => a.StartDate.Date <= asOf)
                .OrderByDescending(a => a.StartDate)
                .FirstOrDefault();

            // The latest-started record counts only if it is for this employer and is either open
            // or ends on or after the placement day; a record ending on the 10th still matches a
            // placement on the 10th.
            if (activeEmployment is not null &&
                activeEmployment.EmployerId == employerId &&
                (!activeEmployment.TerminationDate.HasValue || activeEmployment.TerminationDate.Value.Date >= asOf))
            {
                return activeEmployment;
            }

            // Otherwise the soonest record for this employer that starts after the placement day
            // is returned; if there is none, the result is null.
            return matchingEmployer
                .Where(a => a.StartDate.Date > asOf)
                .OrderBy(a => a.StartDate)
                .FirstOrDefault();
        }

        /// <summary>
        /// These comparisons include the time of day, unlike the day-only comparisons in the
        /// placement lookup.
        /// </summary>
        public EmploymentRecord? GetLatestEmploymentRecord(DateTime asOf) =>
            Records
                .Where(a => a.StartDate <= asOf)
                .OrderByDescending(a => a.StartDate)
                .FirstOrDefault();

        public EmploymentVars? GetLatestEmploymentVars(DateTime asOf) =>
            Vars
                .Where(a => a.EffectiveDate <= asOf)
                .OrderByDescending(a => a.EffectiveDate)
                .FirstOrDefault();

        public EmploymentVars? GetLatestEmploymentVarsFor(EmploymentRecord employment, DateTime asOf)
        {
            var vars = GetLatestEmploymentVars(asOf);

            // Variables are chosen by date alone, then rejected if they took effect before this
            // employment started.
            if (vars is null || vars.EffectiveDate.Date < employment.StartDate.Date)
                return null;

            return vars;
        }
    }
}
