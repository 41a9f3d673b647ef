/*
 * Tests how the super fund catalogue refresh service loads funds into the catalogue store from two
 * sources: the downloaded fund validation CSV and an imported USI list. FakeOzedi returns a fixed
 * download result and throws on every other call. FakeStore keeps whatever records UpsertAsync
 * received, so a null Records shows nothing was written. The sample files are read from this
 * source file's folder.
 */
using System.Runtime.CompilerServices;
using Talredex;
using Talredex.Super;
using Xunit;

namespace Program.Tests;

public class SuperFundCatalogTests
{
    /// <summary>
    /// CallerFilePath supplies this file's path at compile time, so the data files are found beside
    /// the test source whatever the working directory.
    /// </summary>
    static string Data(string name, [CallerFilePath] string here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here)!, name));

    sealed class FakeOzedi(Result<string> csv) : IOzediMaintenanceClient
    {
        public Task<Result<string>> DownloadFundValidationCsvAsync(OzediApiEnvironment environment, CancellationToken cancellationToken = default) => Task.FromResult(csv);
        /// <summary>
        /// Any call other than the download throws, so a refresh that used one would fail the test.
        /// </summary>
        public Task<Result<OzediAuthenticationResult>> AuthenticateAsync(OzediApiEnvironment environment, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<Result<OzediClientInfo>> RegisterClientAsync(OzediApiEnvironment environment, OzediClientRegistrationRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<Result<OzediClientInfo>> GetClientInfoAsync(OzediApiEnvironment environment, string clientId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<Result<OzediPaymentConfiguration>> GetPaymentConfigurationAsync(OzediApiEnvironment environment, string clientId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }

    sealed class FakeStore : ISuperFundCatalogStore
    {
        public IReadOnlyList<SuperFundCatalogRecord>? Records;
        public Task<Result<SuperFundCatalogRefreshStats>> UpsertAsync(IReadOnlyList<SuperFundCatalogRecord> records, DateTime fvsFileDate, CancellationToken cancellationToken = default)
        {
            Records = records;
            // Echoes the record count into the first and last figures of the stats.
            return Task.FromResult(Result.Succeed(new SuperFundCatalogRefreshStats(records.Count, 0, records.Count)));
        }
    }

    [Fact]
    public async Task RefreshAsync_LoadsTheFundValidationCsv()
    {
        var store = new FakeStore();
        var result = await new SuperFundCatalogRefreshService(new FakeOzedi(Result.Succeed<string>(Data("fvs-sample.csv"))), store).RefreshAsync(OzediApiEnvironment.Sandpit);

        Assert.True(result.Success, result.Message);
        // The sample holds two funds.
        Assert.Equal(2, result.Value.Total);
        var fund = store.Records!.Single(r => r.Usi == "STA0100AU");
        // The whole record must match, including a name that contains a comma and has to stay in
        // one field.
        Assert.Equal(new SuperFundCatalogRecord("STA0100AU", "65714394898", "Super Fund, Choice", "SFUND", null, null, null, "Open"), fund);
    }

    [Fact]
    public async Task ImportUsiListAsync_LoadsCurrentFundsOnly()
    {
        var store = new FakeStore();
        // The download is set to fail, so the import can succeed only by reading the text passed
        // to it.
        var result = await new SuperFundCatalogRefreshService(new FakeOzedi(Result.Fail<string>("unused")), store).ImportUsiListAsync(Data("usi-list-sample.txt"));

        Assert.True(result.Success, result.Message);
        Assert.Equal(
            new[] { ("STA0100AU", "Example Choice", "Open"), ("STA0200AU", "Example Super Fund", "Restricted") },
            store.Records!.Select(r => (r.Usi, r.Name, r.Status)).OrderBy(r => r.Usi));
    }

    [Theory]
    [InlineData(false, "")]
    [InlineData(true, "USI,Name\n,blank\n")]
    [InlineData(true, "Code,Name\nX,Y\n")]
    public async Task RefreshAsync_LeavesTheCatalogueAloneOnFailure(bool downloaded, string csv)
    {
        var store = new FakeStore();
        var result = await new SuperFundCatalogRefreshService(
            new FakeOzedi(downloaded ? Result.Succeed<string>(csv) : Result.Fail<string>("down")), store).RefreshAsync(OzediApiEnvironment.Production);

        Assert.False(result.Success);
        // The store was never called, so the catalogue keeps what it had.
        Assert.Null(store.Records);
    }
}
