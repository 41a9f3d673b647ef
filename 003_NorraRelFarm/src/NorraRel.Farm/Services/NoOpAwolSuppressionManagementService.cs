/*
 * Implements AWOL suppression management with no effect: preferences come back as the empty value,
 * and creating or unmuting a rule returns a failed result carrying the same message. Callers
 * therefore receive the refusal as a result rather than an exception, and nothing is stored.
 */
using NorraRel.Farm.Contracts;
using Talredex.Central;
using Yummy.Dashboard;

namespace NorraRel.Farm.Services;

public sealed class NoOpAwolSuppressionManagementService : IAwolSuppressionManagementService
{
    public Task<AwolSuppressionPreferences> GetPreferencesAsync(
        OrgSumm organisation,
        CancellationToken cancellationToken = default)
        => Task.FromResult(AwolSuppressionPreferences.Empty);

    public Task<AwolSuppressionCommandResult> CreateRuleAsync(
        OrgSumm organisation,
        AwolCreateSuppressionRuleRequest request,
        CancellationToken cancellationToken = default)
        => Task.FromResult(AwolSuppressionCommandResult.Fail(
            "AWOL mute management is not available in this host."));

    public Task<AwolSuppressionCommandResult> UnmuteRuleAsync(
        OrgSumm organisation,
        Guid ruleId,
        CancellationToken cancellationToken = default)
        => Task.FromResult(AwolSuppressionCommandResult.Fail(
            "AWOL mute management is not available in this host."));
}
