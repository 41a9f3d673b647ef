// Stands in for the farm REST API's contractor payday super paths that 001's ContractorWebQuery
// calls: a contractor's payday super status, the OZEDI setup it configures, and the check of that
// setup with OZEDI. No OZEDI server runs here: the stand-in keeps each contractor's setup as it is
// configured, answers the status from it through 005's ContractorPaydaySuperReadiness, and checks
// only what it holds: a complete local setup counts as an active client with a matching account and
// a ready payment configuration (paid by hand from the client's own bank, or by PayTo into the
// OZEDI clearing account), and the check is recorded on the setup. The contractors are the seeded
// employers, each in the environment of its home organisation.
using System.Collections.Concurrent;
using Talredex;
using Talredex.Super;

namespace FarmApi;

public static class PaydaySuperRoutes
{
    public static void MapPaydaySuper(this WebApplication app, FarmApiState state)
    {
        var setups = new ConcurrentDictionary<int, ContractorSuperProviderConfig>();

        app.MapGet("/contractor/{id:int}/payday-super/status", (int id) =>
            HomeOrg(state, id) is not string org
                ? Results.Json(Result.Fail<ContractorSuperProviderStatusView>($"Contractor {id} not found"))
                : Results.Json(Result.Succeed(ContractorPaydaySuperReadiness.Evaluate(id, setups.GetValueOrDefault(id), org))));

        // Each configuration replaces the setup, so a changed setup needs checking again.
        app.MapPost("/contractor/{id:int}/payday-super/setup", (int id, ConfigureContractorPaydaySuperSetupRequest request) =>
        {
            if (HomeOrg(state, id) is null) return Results.Json(Result.Fail($"Contractor {id} not found"));
            setups[id] = new ContractorSuperProviderConfig(id, SuperProvider.Ozedi, ContractorSuperProviderStatus.NeedsSetup,
                request.PaydaySuperBeginDate is DateTime begin ? DateOnly.FromDateTime(begin) : null, request.ClientId, request.AccountNumber,
                request.PaymentBankSource, null, null, false, false, null, request.Notes);
            return Results.Json(Result.Succeed());
        });

        app.MapPost("/contractor/{id:int}/payday-super/verify", (int id) =>
        {
            if (HomeOrg(state, id) is not string org) return Results.Json(Result.Fail<OzediClientVerificationView>($"Contractor {id} not found"));
            var setup = setups.GetValueOrDefault(id);
            var status = ContractorPaydaySuperReadiness.Evaluate(id, setup, org);
            if (!status.HasProviderSetup || !status.HasPaydaySuperBeginDate || !status.IsOzediProviderSelected || !status.HasClientId || !status.HasAccountNumber || !status.HasPaymentBankSource)
                return Results.Json(Result.Succeed(new OzediClientVerificationView(id, status.OzediEnvironment, OzediClientVerificationStatus.LocalSetupIncomplete, false,
                    setup?.ClientId, setup?.AccountNumber, false, false, false, false, OzediPaymentMethod.Unknown,
                    ProviderPaymentSetupStatus.Unknown, ProviderPaymentSetupStatus.Unknown, status.MissingPrerequisiteMessages)));

            setups[id] = setup! with { Status = ContractorSuperProviderStatus.Ready, PaymentSetupStatus = ProviderPaymentSetupStatus.Ready, RefundSetupStatus = ProviderPaymentSetupStatus.Ready, LastValidatedAt = DateTimeOffset.UtcNow };
            var method = setup.PaymentBankSource == PaymentBankSource.ClientDirect ? OzediPaymentMethod.Manual : OzediPaymentMethod.ZeptoPayTo;
            return Results.Json(Result.Succeed(new OzediClientVerificationView(id, status.OzediEnvironment, OzediClientVerificationStatus.ReadyToRecord, true,
                setup.ClientId, setup.AccountNumber, true, true, true, true, method, ProviderPaymentSetupStatus.Ready, ProviderPaymentSetupStatus.Ready,
                [$"OZEDI client {setup.ClientId} verified"])));
        });
    }

    /// <summary>
    /// The home organisation of a seeded employer, or null for a contractor the seed does not hold.
    /// </summary>
    static string? HomeOrg(FarmApiState state, int contractorId) =>
        state.Seed("employers").FirstOrDefault(e => (int)e!["employerId"]! == contractorId) is { } employer ? (string?)employer["homeDb"] ?? "" : null;
}
