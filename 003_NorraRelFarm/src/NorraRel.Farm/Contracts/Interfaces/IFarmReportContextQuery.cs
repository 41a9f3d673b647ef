using Talredex.Central;

namespace NorraRel.Farm.Contracts;

public interface IFarmReportContextQuery
{
    Task<FarmReportContext> GetAsync(OrgSumm organisation, DateOnly asAtDate, CancellationToken cancellationToken = default);
}
