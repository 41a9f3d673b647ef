using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Agronomy;
using Yummy.Employees.Employment;
using Yummy.Employees.Groups;
using Yummy.Picking;
using Yummy.Types;

namespace NorraRel.Farm.Contracts;

public interface IProductionPredictionActivityQuery
{
    Task<WorkActivitySnapshot?> GetActivityAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default);
}
