using NorraRel.Farm.Contracts;
using Talredex.Central;
using Talredex.Work.Activity;
using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// The farm's work activity for the prediction (whether picking is under way), read through the
/// same work activity query as the Activity tab.
/// </summary>
public sealed class FmsProductionPredictionActivityQuery(IWorkActivityQuery activityQuery, ILoggerFacade logger) : IProductionPredictionActivityQuery
{
    /// <summary>
    /// Null when the activity cannot be read; the prediction then goes without it.
    /// </summary>
    public async Task<WorkActivitySnapshot?> GetActivityAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default)
    {
        try
        {
            var result = await activityQuery.GetActivityAsync(new WorkActivityRequest
            {
                StartDate = startDate,
                EndDate = endDate,
                HomeOrgCode = organisation.Code
            });
            return result.SuccessWithValue ? result.Value : null;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return null;
        }
    }
}
