/*
 * Sends a create-organisation command to the central provisioning endpoints, either to validate it
 * or to queue it for processing.
 */
using Talredex.Central.Provisioning;

namespace Talredex.Client;

public class OrganisationProvisioningWebQuery
{
    private readonly ApiClient apiClient;

    public OrganisationProvisioningWebQuery(ApiClient apiClient)
    {
        this.apiClient = apiClient;
    }

    public Task<Result<CreateOrganisationValidationResult>> ValidateAsync(CreateOrganisationCommand command)
    {
        return apiClient.PostAsync<CreateOrganisationCommand, CreateOrganisationValidationResult>(
            "central/organisation-provisioning/validate",
            command);
    }

    /// <summary>
    /// The response carries only a Guid, so any validation details must come from a separate
    /// ValidateAsync call.
    /// </summary>
    public Task<Result<Guid>> QueueAsync(CreateOrganisationCommand command)
    {
        return apiClient.PostAsync<CreateOrganisationCommand, Guid>(
            "central/organisation-provisioning/queue",
            command);
    }
}
