/*
 * Combines the organisation selection and the workspace session into a NorraRelContext. Each
 * GetCurrent call reads their current values and builds a new object, so a caller such as TileZone
 * sees the state as it stands at that render.
 */
using NorraRel.Dashboard.Contracts;
using NorraRel.Services;

namespace NorraRel.Dashboard.Services;

public sealed class NorraRelContextAccessor
{
    private readonly OrganisationSelectionState organisationSelection;
    private readonly IWorkspaceSession workspaceSession;

    public NorraRelContextAccessor(
        OrganisationSelectionState organisationSelection,
        IWorkspaceSession workspaceSession)
    {
        this.organisationSelection = organisationSelection;
        this.workspaceSession = workspaceSession;
    }

    public NorraRelContext GetCurrent() => new(
        workspaceSession.IsSignedIn,
        workspaceSession.IsBusy,
        workspaceSession.DisplayName,
        workspaceSession.StatusMessage,
        organisationSelection.Current,
        workspaceSession.EmployerIds);
}
