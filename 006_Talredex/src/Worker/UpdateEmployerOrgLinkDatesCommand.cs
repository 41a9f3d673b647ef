using System;

namespace Talredex.Worker
{
    /// <summary>
    /// Command to update the effective and cessation dates of a specific OrgWorkerLink record.
    /// </summary>
    /// <param name="Id">The unique identifier of the OrgWorkerLink record to update.</param>
    /// <param name="EffectiveDate">The new effective date for the link.</param>
    /// <param name="CessationDate">The new cessation date for the link (optional).</param>
    public sealed record UpdateEmployerOrgLinkDatesCommand(
            long Id,
            DateTime? EffectiveDate,
            DateTime? CessationDate);
}
