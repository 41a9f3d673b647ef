/*
 * Drives a single ContractorWebQuery through its payday super status, setup and verification
 * interfaces against a farm API session that each test starts and disposes. The first test reads
 * the status, saves a setup, reads again, verifies, then reads a final time. Its assertions follow
 * the readiness status from not set up, to payment setup pending, to ready. The second test sends
 * every call for contractor 99, which the session does not hold, and expects each result to report
 * failure.
 */
using Talredex.Super;
using Xunit;
using Yummy.Client.Contractors;
using Yummy.Contractors;

namespace Program.Tests;

/// <summary>
/// The contractor query as FarmAppService creates it and hands it to the contractor screen (through
/// its three payday super interfaces), against the farm API stand-in.
/// </summary>
public class ContractorPaydaySuperTests
{
    [Fact]
    public async Task ContractorQueryConfiguresPaydaySuperThenReadsStatusAndVerification()
    {
        await using var api = await FarmApiSession.StartAsync();
        IContractorQuery contractorQuery = new ContractorWebQuery(api.Client);
        // These casts work only because the one query object implements all three interfaces.
        var statusQuery = (IContractorPaydaySuperStatusQuery)contractorQuery;
        var setupClient = (IContractorPaydaySuperSetupClient)contractorQuery;
        var verificationClient = (IContractorPaydaySuperVerificationClient)contractorQuery;

        var before = await statusQuery.GetPaydaySuperStatusAsync(7);
        // The begin date goes in as a DateTime and comes back as a DateOnly, so 1 July 2026 must
        // round-trip without its time part. The final argument is left null.
        var saved = await setupClient.ConfigurePaydaySuperSetupAsync(7, new ConfigureContractorPaydaySuperSetupRequest(new DateTime(2026, 7, 1), "C-123", "A-9", PaymentBankSource.ClientDirect, null));
        var configured = await statusQuery.GetPaydaySuperStatusAsync(7);
        var verified = await verificationClient.VerifyExistingPaydaySuperClientAsync(7);
        var after = await statusQuery.GetPaydaySuperStatusAsync(7);

        Assert.Equal(ContractorPaydaySuperReadinessStatus.NotSetUp, before.Value.ReadinessStatus);
        Assert.True(saved.Success);
        Assert.Equal((new DateOnly(2026, 7, 1), "C-123", "A-9", PaymentBankSource.ClientDirect), (configured.Value.PaydaySuperBeginDate, configured.Value.ClientId, configured.Value.AccountNumber, configured.Value.PaymentBankSource));
        Assert.Equal(ContractorPaydaySuperReadinessStatus.PaymentSetupPending, configured.Value.ReadinessStatus);
        // Verifying the saved client id is the step that moves the status from PaymentSetupPending
        // to Ready and sets HasBeenValidated.
        Assert.Equal((OzediClientVerificationStatus.ReadyToRecord, true, "C-123"), (verified.Value.Status, verified.Value.IsVerified, verified.Value.ClientId));
        Assert.Equal((ContractorPaydaySuperReadinessStatus.Ready, true), (after.Value.ReadinessStatus, after.Value.HasBeenValidated));
    }

    [Fact]
    public async Task UnknownContractorGetsFailedResults()
    {
        await using var api = await FarmApiSession.StartAsync();
        var contractorQuery = new ContractorWebQuery(api.Client);

        var status = await contractorQuery.GetPaydaySuperStatusAsync(99);
        var saved = await contractorQuery.ConfigurePaydaySuperSetupAsync(99, new ConfigureContractorPaydaySuperSetupRequest(new DateTime(2026, 7, 1), "C-123", "A-9", PaymentBankSource.ClientDirect, null));
        var verified = await contractorQuery.VerifyExistingPaydaySuperClientAsync(99);

        // All three calls return a failed result for the unknown id, whether they read or write.
        Assert.Equal((false, false, false), (status.Success, saved.Success, verified.Success));
        // The status failure message must include the requested contractor id.
        Assert.Contains("99", status.Message);
    }
}
