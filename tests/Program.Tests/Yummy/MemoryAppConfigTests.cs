/*
 * Checks that MemoryAppConfig's typed getters give null both for a missing key and for a value
 * that cannot be parsed, and an empty array for a missing key.
 */
using Xunit;
using Yummy.App;

namespace Program.Tests;

public class MemoryAppConfigTests
{
    [Fact]
    public void TypedGetterOfAnAbsentKeyGivesNullAsForAnUnreadableValue()
    {
        var config = new MemoryAppConfig(new Dictionary<string, string> { ["count"] = "x" }, null!);

        Assert.Null(config.GetInt32("count"));
        Assert.Null(config.GetInt32("missing"));
        Assert.Null(config.GetBoolean("missing"));
        Assert.Null(config.GetDateTime("missing"));
        Assert.Empty(config.GetIntArray("missing"));
    }
}
