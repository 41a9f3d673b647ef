using Yummy.App;
using Yummy.Types;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.DataStore;
using Microsoft.EntityFrameworkCore;

namespace Program.Tests;

/// <summary>
/// The sign-in and farm API stand-ins with YummyWebApiClient signed in as AppComposer joins it, and
/// a migrated local database file for the stores.
/// </summary>
sealed class FarmApiSession : IAsyncDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("yummy-001-").FullName;
    public TalredexStandIns StandIns { get; private set; } = null!;
    public YummyWebApiClient Client { get; private set; } = null!;
    public UserTokenService Tokens { get; private set; } = null!;
    public TestLogger Logger { get; } = new();
    public string DbPath => Path.Combine(folder, "farm.db");

    public static async Task<FarmApiSession> StartAsync()
    {
        var session = new FarmApiSession();
        session.StandIns = await TalredexStandIns.StartAsync();
        var config = new LocalConfig(session.folder, "userConfig", session.Logger);
        await config.LoadAsync();
        var tokens = session.Tokens = new UserTokenService(config, new Uri(session.StandIns.Issuer, "connect/token"), session.Logger);
        tokens.SetCredentials("grower@farm.test", "berries", rememberPassword: true);
        await tokens.RequestTokenAsync();
        session.Client = new YummyWebApiClient(session.StandIns.ApiBase, session.Logger, new PrePostFailMediator("BERRY1", "grower@farm.test", "office", session.Logger), tokens);
        using (var db = new ClientDataStoreContext(session.DbPath)) await db.Database.MigrateAsync();
        return session;
    }

    public async ValueTask DisposeAsync()
    {
        await StandIns.DisposeAsync();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        Directory.Delete(folder, recursive: true);
    }
}
