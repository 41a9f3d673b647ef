using Talredex.Central;
using Yummy.Dashboard;

namespace NorraRel.Farm.Contracts;

public interface IAwolSuppressionManagementService
{
    Task<AwolSuppressionPreferences> GetPreferencesAsync(OrgSumm organisation, CancellationToken cancellationToken = default);

    Task<AwolSuppressionCommandResult> CreateRuleAsync(OrgSumm organisation, AwolCreateSuppressionRuleRequest request, CancellationToken cancellationToken = default);

    Task<AwolSuppressionCommandResult> UnmuteRuleAsync(OrgSumm organisation, Guid ruleId, CancellationToken cancellationToken = default);
}
