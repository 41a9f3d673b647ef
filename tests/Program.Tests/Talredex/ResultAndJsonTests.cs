using System.Text.Json;
using Talredex;
using Talredex.Central;
using Talredex.Client;
using Talredex.Worker;
using Xunit;

namespace Program.Tests;

public class ResultAndJsonTests
{
    static T RoundTrip<T>(T value)
        => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, TalredexJsonSerializer.Options), TalredexJsonSerializer.Options)!;

    [Fact]
    public void CommandResult_BringsTheWorkerIntakeOutcomeBackFromTheWire()
    {
        // A worker command's answer travels as JSON; the client reads the outcome from it.
        var outcome = WorkerIntakeCommandOutcome.Succeeded(WorkerIntakeOutcomeCode.WorkerCreated, "created",
            workerId: 900, homeEmployeeId: 12, homeOrgCode: "ORG1");
        var received = RoundTrip(outcome.ToCommandResult());

        Assert.True(received.Success);
        Assert.Equal("created", received.Message);
        var read = received.GetWorkerIntakeOutcome();
        Assert.Equal((12, 900L, "ORG1"), (read!.HomeEmployeeId, read.WorkerId, read.HomeOrgCode));

        // A failure with a text payload carries the text as its message and no outcome.
        var failed = RoundTrip(CommandResult.Fail("employee not found"));
        Assert.Equal((false, "employee not found"), (failed.Success, failed.Message));
        Assert.Null(failed.GetWorkerIntakeOutcome());
        Assert.Equal("failed", CommandResult.Fail(404).Message);
    }

    [Fact]
    public void Serializer_RoundTripsFeatureSetsAndVersionsAsText()
    {
        var org = new TalredexOrganisation("ORG-0001", "Berry Farm", "BF", null!, new FeatureSet(true, false, true, true, false));
        var json = JsonSerializer.Serialize(org, TalredexJsonSerializer.Options);
        Assert.Contains("\"features\":\"boss,payroll,contractor,\"", json);
        var back = JsonSerializer.Deserialize<TalredexOrganisation>(json, TalredexJsonSerializer.Options)!;
        Assert.Equal(org, back);
        Assert.Equal(TalredexOrganisation.DbTypeFarm, back.DbType);

        Assert.Equal("\"2.5.1\"", JsonSerializer.Serialize(SemVersion.Parse("2.5.1"), TalredexJsonSerializer.Options));
        Assert.Equal(SemVersion.Parse("2.5.1"), RoundTrip(SemVersion.Parse("2.5.1")));
        // A feature set that is not text reads as the defaults.
        Assert.Equal(FeatureSet.CreateDefault(), JsonSerializer.Deserialize<FeatureSet>("{\"boss\":false}", TalredexJsonSerializer.Options));
    }

    [Fact]
    public async Task Agricrypt_RoundTripsAUrlSafeMessage()
    {
        const string key = "0123456789abcdef0123456789abcdef";
        var encrypted = Agricrypt.GetEncryptedUrl("org=ORG1&employee=42", key);
        Assert.DoesNotContain(encrypted, c => c is '+' or '/' or '=');
        // The message is written as a line, so it comes back with its line end.
        Assert.Equal("org=ORG1&employee=42" + Environment.NewLine, await Agricrypt.DecryptUrl(encrypted, key));
        // Two encryptions differ (fresh IV), and a key of a length AES refuses gives null.
        Assert.NotEqual(encrypted, Agricrypt.GetEncryptedUrl("org=ORG1&employee=42", key));
        Assert.Null(Agricrypt.GetEncryptedUrl("x", "short"));
    }
}
