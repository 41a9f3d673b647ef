using Bunit;
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Services;
using NorraRel.Work.Registration;
using NorraRel.Work.Services;
using Talredex;
using Talredex.Central;

namespace Program.Tests;

/// <summary>
/// Builds a bUnit context with the services as the desktop host registers them: the Work module and
/// the workspace platform (as AddNorraRelFarmModule adds them), then the host's own session,
/// selection store and organisation query, here as doubles, and its host activity settings.
/// </summary>
internal static class NorraRelTestHost
{
    public static BunitContext Create(TestWorkspaceSession session, params OrgSumm[] organisations)
    {
        // The pages wait on the stand-ins over HTTP: on a busy machine that takes longer than bUnit's 1 s default.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddNorraRelWorkModule();
        context.Services.AddSingleton<OrganisationSelectionState>();
        context.Services.AddSingleton<IWorkspaceSession>(session);
        context.Services.AddSingleton<IOrganisationSelectionStore, TestOrganisationSelectionStore>();
        context.Services.AddSingleton<IOrganisationQuery>(new TestOrganisationQuery(organisations));
        context.Services.AddSingleton(new HostActivityPageSettings { UseCachedSnapshots = true });
        return context;
    }
}

/// <summary>
/// Stands in for the desktop's FmsWorkspaceSession, with sign-in that can be switched on.
/// </summary>
internal sealed class TestWorkspaceSession : IWorkspaceSession
{
    public bool SupportsCredentialSignIn { get; set; }
    public bool IsSignedIn { get; set; }
    public bool IsBusy => false;
    public string DisplayName { get; set; } = "Farm One";
    public string SuggestedUsername => DisplayName;
    public string StatusMessage { get; set; } = "Open a farm in FMS to start the embedded dashboard.";
    public IReadOnlyList<int> EmployerIds { get; set; } = [7];
    public Exception? RestoreFailure { get; set; }
    public string Password { get; set; } = "secret";

    public event Action? Changed;

    public Task EnsureStartedAsync() => RestoreFailure is null ? Task.CompletedTask : Task.FromException(RestoreFailure);

    public Task<Result> SignInAsync(string username, string password, bool rememberUsername = true)
    {
        if (!SupportsCredentialSignIn || password != Password)
            return Task.FromResult(Result.Fail("Wrong username or password."));

        IsSignedIn = true;
        DisplayName = username;
        Changed?.Invoke();
        return Task.FromResult(Result.Succeed());
    }

    public Task SignOutAsync()
    {
        IsSignedIn = false;
        Changed?.Invoke();
        return Task.CompletedTask;
    }

    public void RaiseChanged() => Changed?.Invoke();
}

/// <summary>
/// Stands in for FmsOrganisationSelectionStore, keeping the saved code in memory.
/// </summary>
internal sealed class TestOrganisationSelectionStore : IOrganisationSelectionStore
{
    public string? SavedCode { get; private set; }

    public Task<string?> GetSelectedOrganisationCodeAsync() => Task.FromResult(SavedCode);

    public Task SaveSelectedOrganisationCodeAsync(string organisationCode)
    {
        SavedCode = organisationCode;
        return Task.CompletedTask;
    }

    public Task ClearSelectedOrganisationCodeAsync()
    {
        SavedCode = null;
        return Task.CompletedTask;
    }
}

/// <summary>
/// Stands in for FmsCurrentOrganisationQuery: the organisations the host has open.
/// </summary>
internal sealed class TestOrganisationQuery(IReadOnlyList<OrgSumm> organisations) : IOrganisationQuery
{
    public Task<IEnumerable<OrgSumm>> GetAllAsync() => Task.FromResult<IEnumerable<OrgSumm>>(organisations);

    public Task<IEnumerable<OrgSumm>> GetSummsAsync(IEnumerable<string> orgCodes)
        => Task.FromResult(organisations.Where(organisation => orgCodes.Contains(organisation.Code)));

    public Task<Result<TalredexOrganisation>> GetAsync(string orgCode) => throw new NotSupportedException();

    public Task<Result<IEnumerable<TalredexOrganisation>>> GetManyAsync(IEnumerable<string> orgCodes) => throw new NotSupportedException();
}
