/*
 * Checks how AppUrls picks the API and sign-in addresses from the run mode and joins a base
 * address with a path.
 */
using Talredex;
using Xunit;

namespace Program.Tests;

public class AppUrlsTests
{
    [Fact]
    public void RunMode_ChoosesTheApiAndSignInAddresses()
    {
        // RunMode is static and shared, so it is saved here and restored in finally.
        var mode = RunModeApi.RunMode;
        try
        {
            RunModeApi.RunMode = RunModeApi.ProductionTransition;
            Assert.Equal(new Uri(AppUrls.YapiProductionTransition + "agrapi/"), AppUrls.GetAgrapi(RunModeApi.RunMode));
            Assert.Equal(AppUrls.AuthServer, AppUrls.GetAuthServer(RunModeApi.RunMode));
            Assert.Equal(AppUrls.AuthServerDev, AppUrls.GetAuthServer(RunModeApi.DebugAuth));
            // Matching is case-sensitive: an unknown mode falls back to production.
            Assert.Equal(AppUrls.YapiProduction, AppUrls.GetYapi("debug"));
            // A base without a trailing slash and a path with a leading slash still join with one
            // slash and end with one.
            Assert.Equal(new Uri("http://127.0.0.1:5000/base/agrapi/"), AppUrls.BuildApiUri("http://127.0.0.1:5000/base", "/agrapi"));
        }
        finally
        {
            RunModeApi.RunMode = mode;
        }
    }
}
