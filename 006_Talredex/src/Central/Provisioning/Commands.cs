/*
 * Defines the queued command that requests a new organisation. Its FarmDb factory gives the
 * command a fresh MessageGuid and serialises the season start month into InitialisationJson using
 * the shared Talredex serializer options. CreateOrganisationValidator reads that JSON back with
 * the same options.
 */
using System.Text.Json;

namespace Talredex.Central.Provisioning;

public record CreateOrganisationCommand(
    Guid MessageGuid,
    string TargetOrgCode,
    string Name,
    string ShortCode,
    string DbType,
    string InitialisationJson) : IQueuedCommand
{
    /// <summary>
    /// The validator also reserves this same value, "central", so no new organisation can be
    /// created with it as its code.
    /// </summary>
    public const string CentralQueueOrgCode = "central";

    public static CreateOrganisationCommand FarmDb(
        string targetOrgCode,
        string name,
        string shortCode,
        int seasonStartMonth)
    {
        var initialisation = new FarmDbOrganisationInitialisation(seasonStartMonth);
        var initialisationJson = JsonSerializer.Serialize(initialisation, TalredexJsonSerializer.Options);

        return new CreateOrganisationCommand(
            MessageGuid: Guid.NewGuid(),
            TargetOrgCode: targetOrgCode,
            Name: name,
            ShortCode: shortCode,
            DbType: "FarmDb",
            InitialisationJson: initialisationJson);
    }
}

public record FarmDbOrganisationInitialisation(
    int SeasonStartMonth);
