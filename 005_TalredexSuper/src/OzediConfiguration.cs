/*
 * Holds the fixed Ozedi endpoint bases for Production and Sandpit, each split into a B2B and a
 * SuperStream base, the known test organisation codes, and the lookup names of credential and URL
 * settings. TestOrganisationCodes.Contains compares ordinally and ignoring case against either
 * code, so "DEVFARM" and "devfarm" both return true, while a null argument returns false.
 */
namespace Talredex.Super;

public static class OzediConfiguration
{
    public const string ProductionB2BBaseUrl = "https://api-ebusiness.ozedi.com.au/v2";
    public const string ProductionSuperStreamBaseUrl = "https://api-superstream.ozedi.com.au/api";
    public const string SandpitB2BBaseUrl = "https://api-ebusiness.sandpit.ozedi.com.au/v2";
    public const string SandpitSuperStreamBaseUrl = "https://api-superstream.sandpit.ozedi.com.au/api";

    public static class TestOrganisationCodes
    {
        public const string DevFarm = "devfarm";
        public const string StpTesting = "stptesting";

        public static bool Contains(string orgCode) =>
            string.Equals(orgCode, DevFarm, System.StringComparison.OrdinalIgnoreCase) ||
            string.Equals(orgCode, StpTesting, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only setting names are kept here, never their values; the URL entries share identifiers with
    /// the outer constants but hold setting names, not endpoints.
    /// </summary>
    public static class SecretNames
    {
        public const string ProductionApiUsername = "OzediProductionApiUsername";
        public const string ProductionApiPassword = "OzediProductionApiPassword";
        public const string ProductionB2BBaseUrl = "OzediProductionB2BBaseUrl";
        public const string ProductionSuperStreamBaseUrl = "OzediProductionSuperStreamBaseUrl";
        public const string SandpitApiUsername = "OzediSandpitApiUsername";
        public const string SandpitApiPassword = "OzediSandpitApiPassword";
        public const string SandpitB2BBaseUrl = "OzediSandpitB2BBaseUrl";
        public const string SandpitSuperStreamBaseUrl = "OzediSandpitSuperStreamBaseUrl";
    }
}
